using System;
using System.ComponentModel;
using System.Globalization;

using MELMEREN.XUtility;
using RENSANIA;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace {
	/// <summary>Provides a sprite representing an animation mesh.</summary>
	public class XAnimationMeshSprite : XAnimationMeshFrameSprite {
		/// <summary>
		/// Data handed to an AnimationHandler on each step of PlayAnimation; OtherData is left
		/// untouched for the caller's own use.
		/// </summary>
		public class AnimationHandlerInfo {
			private XAnimationMeshSprite sprite;
			private double time;
			private double relativeTime;
			private double elapsedTime;
			private double duration;
			private object otherData;
			
			public XAnimationMeshSprite Sprite { get { return sprite; } set { sprite = value; } }
			public double Time { get { return time; } set { time = value; } }
			public double RelativeTime { get { return relativeTime; } set { relativeTime = value; } }
			public double ElapsedTime { get { return elapsedTime; } set { elapsedTime = value; } }
			public double Duration { get { return duration; } set { duration = value; } }
			public object OtherData { get { return otherData; } set { otherData = value; } }
		}
		public delegate void AnimationHandler(AnimationHandlerInfo info);
		
		internal XAnimationMesh mesh;
		internal AnimationController controller;
		internal AnimationSet[] animations;
		internal string[] animationNames;
		internal int animation;
		internal int animationCount;
		internal float animationSpeed = 1.0f;
		private  bool needAnimationUpdate;

		internal XTimer animTimer;

		internal bool autoAnimate = true;

		/// <summary>Construct an XAnimationMeshSprite object.</summary>
		/// <param name="autoAnimation"><c>true</c> if needed to use auto animation, otherwise <c>false</c>..</param>
		public XAnimationMeshSprite(bool autoAnimation) {
			CollisionDetection |= XCollisionDetection.NoInterSubsprite;
			
			AutoAnimation = autoAnimation;
		}

		/// <summary>Construct an XAnimationMeshSprite object.</summary>
		/// <param name="mesh">XAnimationMesh object.</param>
		/// <param name="autoAnimation"><c>true</c> if needed to use auto animation, otherwise <c>false</c>..</param>
		public XAnimationMeshSprite(XAnimationMesh mesh, bool autoAnimation) : this(autoAnimation) {
			Mesh = mesh;
		}

		/// <summary>Construct an XAnimationMeshSprite object.</summary>
		/// <param name="mesh">XAnimationMesh object.</param>
		public XAnimationMeshSprite(XAnimationMesh mesh) : this(mesh, true) {
		}

		/// <summary>XAnimationMesh object.</summary>
		public XAnimationMesh Mesh {
			get { return mesh; }
			set {
				lock(SyncRoot) {
					if(value == null)  throw new ArgumentNullException("value");

					if(mesh != value) {
						mesh = value;

						// The frame tree must be built before bones are set up, and both before
						// the controller, because ResetAnimation pushes the controller pose into
						// that tree.
						SetAnimationFrame(mesh.RootFrame);
						SetupBonesInfo(this);

						SetupController(mesh.AnimationController);

						ResetAnimation();
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void DisableAllTracks() {
			// Every track is turned off so only track 0, enabled by SetupController, drives the
			// pose.
			for(int i = 0; i < controller.MaxNumberTracks; i++)
				controller.SetTrackEnable(i, false);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void GetAnimations() {
			animationCount = controller.NumberAnimationSets;
			animations = new AnimationSet[animationCount];
			animationNames = new string[animationCount];
			for(int i = 0; i < animationCount; i++) {
				animations[i] = controller.GetAnimationSet(i);
				animationNames[i] = animations[i].Name;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void SetupController(AnimationController c) {
			if(c == null)  throw new ArgumentNullException("c");

			// The controller is cloned so each sprite that shares a mesh keeps its own time and
			// track state.
			controller = c.Clone(c.MaxNumberAnimationOutputs, c.MaxNumberAnimationSets, c.MaxNumberTracks, c.MaxNumberEvents);

			GetAnimations();

			// disable all tracks first
			DisableAllTracks();

			// With no animation sets the track is left without a set.
			if(AnimationCount > 0)  Animation = 0;

			controller.SetTrackEnable(0, true);

			ResetTime();
		}

		/// <summary>Gets an AnimationController object for managing the animation of the sprite.</summary>
		public AnimationController AnimationController { get { return controller; } }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void UpdateFromAnimationMesh() {
			// The mesh's own transforms are shared, so they are computed, copied into this sprite
			// tree and reset under the mesh lock before another sprite uses them.
			lock(mesh) {
				mesh.UpdateTransform(Matrix.Identity);

				UpdateAnimationTransform();
				UpdateBlendingTransform();

				mesh.ResetTransform();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnAnimationTimeChanged(double timeDiff) {
			lock(mesh) {
				controller.AdvanceTime(timeDiff, null);
				// When speed is zero the pose is not recomputed each frame unless UpdateAnimation
				// asked for it.
				if(animationSpeed != 0 || needAnimationUpdate) {
					UpdateFromAnimationMesh();
					needAnimationUpdate = false;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void OnAnimationTimeChanged() {
			OnAnimationTimeChanged(0.0);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void AutoAnimate(double time, double timeDiff) {
			// The controller is only advanced while auto animation is on; PlayAnimation turns it
			// off and sets the track position itself.
			if(mesh != null && autoAnimate)  OnAnimationTimeChanged(timeDiff);

			base.AutoAnimate(time, timeDiff);
		}

		/// <summary>Gets the number of animations.</summary>
		public override int AnimationCount {
			get {
				int ret;
				lock(SyncRoot) {
					ret = controller != null ? animationCount : 0;
				}
				return ret;
			}
		}

		/// <summary>Gets or sets current animation index.</summary>
		public override int Animation {
			get { return animation; }
			set {
				lock(SyncRoot) {
					if(controller == null)  throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XAnimationMeshSprite.NoMesh"));
					if(value < 0 || value >= animationCount)  throw new ArgumentOutOfRangeException("value", value, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XAnimationMeshSprite.AnimationIndexError"));

					animation = value;
					// Only track 0 is used for playback.
					controller.SetTrackAnimationSet(0, animations[animation]);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void SetControllerAnimationSpeed(float value) {
			if(controller != null)
				controller.SetTrackSpeed(0, value);
		}

		/// <summary>Gets or sets value indicating the speed of the animation.</summary>
		public override float AnimationSpeed {
			get {
				return animationSpeed;
			}
			set {
				lock(SyncRoot) {
					animationSpeed = value;
					SetControllerAnimationSpeed(value);
				}
			}
		}

		/// <summary>Set the automatic animation to its initial state (time = 0) and then call ResetAutoAnimation of base class.</summary>
		/// <param name="recursive">Specify whether to call recursively or not.</param>
		public override void ResetAutoAnimation(bool recursive) {
			lock(SyncRoot) {
				ResetAnimation();
				base.ResetAutoAnimation(recursive);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void ResetTime() {
			controller.ResetTime();
			
			// Track positions are reset as well, since resetting the controller time does not move
			// the tracks.
			for(int i = 0; i < controller.MaxNumberTracks; i++)
				controller.SetTrackPosition(i, 0);
		}

		/// <summary>Reset the animation to its initial state. (time = 0)</summary>
		public override void ResetAnimation() {
			lock(SyncRoot) {
				if(controller != null) {
					ResetTime();
					lock(mesh) {
						controller.AdvanceTime(0.0, null);
						UpdateFromAnimationMesh();
					}
				}
			}
		}

		/// <summary>Update the InitialModelTransformation.</summary>
		/// <param name="force">Specify whether to update the InitialModelTransformation even if it's not time or valid.</param>
		public void UpdateAnimation(bool force) {
			lock(SyncRoot) {
				needAnimationUpdate = true;
				if(mesh != null)
					if(force || world == null || AutoAnimationPaused || !AutoAnimation)  OnAnimationTimeChanged();
			}
		}

		/// <summary>Update the InitialModelTransformation of the sprite to reflect the current time.</summary>
		public void UpdateAnimation() {
			UpdateAnimation(false);
		}

		/// <summary>Gets or sets an animation time.</summary>
		public override double AnimationTime {
			get {
				double ret;
				lock(SyncRoot) {
					if(controller == null)  throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XAnimationMeshSprite.NoMesh"));

					ret = controller.Time;
				}
				return ret;
			}
			set {
				lock(SyncRoot) {
					if(controller == null)  throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XAnimationMeshSprite.NoMesh"));

					// Moving forward advances by the difference; moving backward restarts from
					// zero, e.g. going from 5 to 2 resets and then advances by 2.
					double ctime = AnimationTime;
					if(value > ctime)  controller.AdvanceTime(value-ctime, null);
					else {
						ResetTime();
						controller.AdvanceTime(value, null);
					}
				}
			}
		}

		/// <summary>Gets an array of AnimationSet objects that represent animations of the mesh.</summary>
		public override AnimationSet[] Animations {
			get {
				AnimationSet[] ret;
				lock(SyncRoot) {
					ret = animations;
				}
				return ret;
			}
		}

		/// <summary>Gets an array of animation names.</summary>
		public override string[] AnimationNames {
			get {
				string[] ret;
				lock(SyncRoot) {
					ret = animationNames;
				}
				return ret;
			}
		}

		/// <summary>Returns the index of the animation specified by name.</summary>
		/// <param name="name">Name of an animation to search.</param>
		/// <returns>Index of the animation. <c>-1</c> if not found.</returns>
		public override int GetAnimationIndex(string name) {
			lock(SyncRoot) {
				if(controller == null)  throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XAnimationMeshSprite.NoMesh"));

				for(int i = 0; i < animationCount; i++)
					if(string.Compare(animations[i].Name, name, true, CultureInfo.InvariantCulture) == 0)
						return i;

				return -1;
			}
		}

		/// <summary>Gets or sets value indicating whether the automatic animation is enabled or not.</summary>
		public override bool AutoAnimation {
			get { return autoAnimate; }
			set {
				lock(SyncRoot) {
					autoAnimate = value;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void CreateAnimTimer() {
			lock(SyncRoot) {
				if(animTimer == null)
					animTimer = new XTimer();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void PlayAnimation(int anim, double fromPos, double duration, double speed, AnimationHandler handler, AnimationHandlerInfo info) {
			HandlePlayAnimation(this, anim, fromPos, duration, speed, handler, info);
		}

		internal static void HandlePlayAnimation(XAnimationMeshSprite sprite, int anim, double fromPos, double duration, double speed, AnimationHandler handler, AnimationHandlerInfo info) {
			// A handler needs an info object to fill in; a speed of zero could never reach the end
			// time.
			if(handler != null && info == null)
				throw new ArgumentNullException("info");
			else if(speed == 0)
				throw new ArgumentOutOfRangeException("speed", speed, "Common.ValueNon0Error");

			XTimer t = null;
			object lk = null;
			// With no sprite, only the handler is driven, using a private timer and lock.
			if(sprite == null) {
				lk = new object();
				t = new XTimer();
			} else {
				sprite.CreateAnimTimer();

				lk = sprite.SyncRoot;
				t = sprite.animTimer;
			}

			// Locking the timer keeps two playbacks on the same sprite from running at once.
			lock(t) {
				bool got = false;
				if(sprite != null)
					lock(lk) {
						// Auto animation is switched off during playback and its previous value is
						// put back at the end.
						got = sprite.AutoAnimation;
						sprite.AutoAnimation = false;
					}

				try {
				bool inverse = false;
				// A negative duration plays backward from fromPos, e.g. fromPos 2 with duration -2
				// goes from 2 down to 0.
				if(duration < 0.0) {
					duration = -duration;
					inverse = true;
				}
			
				if(handler != null) {
					info.Sprite = sprite;
					info.Duration = duration;
				}
				
				// A negative index, as returned by GetAnimationIndex when a name is not found,
				// keeps the current animation and only runs the handler.
				if(sprite != null && anim >= 0)  sprite.Animation = anim;
				
				// Real time needed: e.g. duration 4 at speed 2 runs for 2 seconds.
				double maxtime = duration/speed;
				t.Reset();
				t.Start();
				
				while(t.SampleTime < maxtime) {
					double time = t.SampleTime*speed;
					double elapsedtime = t.SampleElapsedTime*speed;
					lock(lk) {
						if(sprite != null && anim >= 0) {
							sprite.AnimationController.SetTrackPosition(0, inverse ? fromPos-time : fromPos+time);
							sprite.UpdateAnimation();
						}
						
						if(handler != null) {
							info.Time = time;
							info.RelativeTime = time/duration;
							info.ElapsedTime = elapsedtime;
							handler(info);
						}
					}
					
					// Each step waits for the next frame so the pose is drawn; while the space is
					// paused the loop does not wait.
					if(!XSpace.IsPaused)  XSpace.WaitForNextFrame();
					
					t.Sample();
				}
		
				// A final step sets the exact end position and reports a relative time of 1, since
				// the last sample inside the loop is usually short of the end.
				lock(lk) {
				  if(sprite != null && anim >= 0) {
  					sprite.AnimationController.SetTrackPosition(0, inverse ? fromPos-duration : fromPos+duration);
  					sprite.UpdateAnimation();
				  }
					
					if(handler != null) {
						info.Time = duration;
						info.RelativeTime = 1.0;
						info.ElapsedTime = 0.0;
						handler(info);
					}
				}
				} finally {
					if(sprite != null)
						lock(lk) {
							sprite.AutoAnimation = got;
						}
				}
			}
		}

		/// <summary>Play the animation until the specified time.</summary>
		/// <param name="anim">Index of the animation.</param>
		/// <param name="fromPos">Position to begin animation.</param>
		/// <param name="duration">Duration of the animation.</param>
		/// <param name="speed">Speed of the animation.</param>
		public override void PlayAnimation(int anim, double fromPos, double duration, double speed) {
			PlayAnimation(anim, fromPos, duration, speed, null, null);
		}

		/// <summary>Play the animation until the specified time in default speed.</summary>
		/// <param name="anim">Index of the animation.</param>
		/// <param name="fromPos">Position to begin animation.</param>
		/// <param name="duration">Duration of the animation.</param>
		public override void PlayAnimation(int anim, double fromPos, double duration) {
			PlayAnimation(anim, fromPos, duration, AnimationSpeed, null, null);
		}

		/// <summary>Play the animation until the specified time.</summary>
		/// <param name="anim">Index of the animation.</param>
		/// <param name="forward">Play forward if true, backward if false.</param>
		/// <param name="speed">Speed of the animation.</param>
		public override void PlayAnimation(int anim, bool forward, double speed) {
			// Playing backward starts at the end of the period and uses a negative duration to run
			// down to 0.
			double pd = anim >= 0 ? Animations[anim].Period : 1.0;
			if(forward)
				PlayAnimation(anim, 0.0, pd, speed);
			else
				PlayAnimation(anim, pd, -pd, speed);
		}

		/// <summary>Play the animation until the specified time in default speed.</summary>
		/// <param name="anim">Index of the animation.</param>
		public override void PlayAnimation(int anim) {
			PlayAnimation(anim, true, AnimationSpeed);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void PlayAnimation(string name, double fromPos, double duration, double speed, AnimationHandler handler, AnimationHandlerInfo info) {
			PlayAnimation(GetAnimationIndex(name), fromPos, duration, speed, handler, info);
		}

		/// <summary>Play the animation until the specified time.</summary>
		/// <param name="name">Name of the animation.</param>
		/// <param name="fromPos">Position to begin animation.</param>
		/// <param name="duration">Duration of the animation.</param>
		/// <param name="speed">Speed of the animation.</param>
		public override void PlayAnimation(string name, double fromPos, double duration, double speed) {
			PlayAnimation(GetAnimationIndex(name), fromPos, duration, speed);
		}

		/// <summary>Play the animation until the specified time in the default speed.</summary>
		/// <param name="name">Name of the animation.</param>
		/// <param name="fromPos">Position to begin animation.</param>
		/// <param name="duration">Duration of the animation.</param>
		public override void PlayAnimation(string name, double fromPos, double duration) {
			PlayAnimation(GetAnimationIndex(name), fromPos, duration);
		}

		/// <summary>Play the animation until the specified time.</summary>
		/// <param name="name">Name of the animation.</param>
		/// <param name="forward">Play forward if true, backward if false.</param>
		/// <param name="speed">Speed of the animation.</param>
		public override void PlayAnimation(string name, bool forward, double speed) {
			PlayAnimation(GetAnimationIndex(name), forward, speed);
		}

		/// <summary>Play the animation until the specified time in default speed.</summary>
		/// <param name="name">Name of the animation.</param>
		public override void PlayAnimation(string name) {
			PlayAnimation(GetAnimationIndex(name));
		}

		/// <summary>Clone this sprite.</summary>
		/// <returns>Cloned sprite object.</returns>
		public override XSprite Clone() {
			XAnimationMeshSprite ret;
			lock(SyncRoot) {
				ret = (XAnimationMeshSprite)base.Clone();
				
				// The clone gets bone information pointing to itself and a new controller of its
				// own, so it does not share animation state with this sprite.
				ret.SetupBonesInfo(ret);
			
				if(mesh != null)  ret.SetupController(mesh.AnimationController);

				return ret;
			}
		}
	}
}
