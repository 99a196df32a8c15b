using System;
using System.ComponentModel;
using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Base of the animators that change a sprite over time. Started, the animator hooks the
	/// sprite's <see cref="XSprite.BeforeAnimate"/> step and, after the start delay, calls
	/// <see cref="OnAnimate"/> with the time elapsed relative to <see cref="Duration"/>
	/// (0 at the start, 1 at the end), repeated as <see cref="Loop"/> says.
	/// </summary>
	public abstract class XSpriteAnimator
	{
		private static Matrix transformMatrix = Matrix.Identity;

		private readonly object syncRoot = new object();
		internal XSprite sprite;
		internal double duration = 1.0;
		internal XAnimationLoop phaseLoop = XAnimationLoop.None;
		internal int loopCount;
		internal double elapsed;
		private bool running;
		private bool handlerInstalled;
		private XSpriteAnimateHandler handler;

		/// <summary>
		/// Transformation from the animators' coordinates to the sprites' space, shared by all
		/// animators (the 2D world flips Y so that its coordinates grow upward).
		/// </summary>
		public static Matrix TransformMatrix
		{
			get { return transformMatrix; }
			set { transformMatrix = value; }
		}

		/// <summary>
		/// The object locked while the animator's settings change.
		/// </summary>
		public object SyncRoot
		{
			get { return syncRoot; }
		}

		/// <summary>
		/// The sprite the animator moves.
		/// </summary>
		public XSprite Sprite
		{
			get { return sprite; }
			set
			{
				lock (SyncRoot)
				{
					bool wasRunning = running;
					if (wasRunning) Detach();
					sprite = value;
					if (wasRunning && sprite != null) Attach(sprite, true);
					UpdateAnimationInfo();
				}
			}
		}

		/// <summary>
		/// Length of one pass of the animation in seconds.
		/// </summary>
		public double Duration
		{
			get { return duration; }
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value");
				lock (SyncRoot)
				{
					duration = value;
					UpdateAnimationInfo();
				}
			}
		}

		/// <summary>
		/// How the animation repeats: once, forward or backward again and again, or to and fro.
		/// </summary>
		public XAnimationLoop Loop
		{
			get { return phaseLoop; }
			set
			{
				lock (SyncRoot)
				{
					phaseLoop = value;
					UpdateAnimationInfo();
				}
			}
		}

		/// <summary>
		/// True from <see cref="Start()"/> until the last pass ends or <see cref="Stop"/>.
		/// </summary>
		public bool IsRunning
		{
			get { return running; }
		}

		/// <summary>
		/// The sprite's position in the animators' coordinates.
		/// </summary>
		public Vector3 Position
		{
			get
			{
				if (sprite == null) return Vector3.Empty;
				Matrix inverse = Matrix.Invert(transformMatrix);
				return Vector3.TransformCoordinate(sprite.Position, inverse);
			}
		}

		/// <summary>
		/// Places the sprite at a point given in the animators' coordinates.
		/// </summary>
		public void SetPosition(float x, float y, float z)
		{
			XSprite s = sprite;
			if (s == null) return;
			Vector3 p = Vector3.TransformCoordinate(new Vector3(x, y, z), transformMatrix);
			s.SetPosition(p.X, p.Y, p.Z);
		}

		/// <summary>
		/// Starts the animation at once.
		/// </summary>
		public void Start()
		{
			Start(0.0);
		}

		/// <summary>
		/// Starts the animation after <paramref name="delay"/> seconds: the sprite is shown and
		/// put at the animation's start, then moved at each animation step.
		/// </summary>
		public void Start(double delay)
		{
			lock (SyncRoot)
			{
				if (sprite == null) throw new InvalidOperationException();
				if (running) Detach();
				elapsed = -Math.Max(0.0, delay);
				running = true;
				UpdateAnimationInfo();
				Animate(0.0, 0.0, phaseLoop == XAnimationLoop.Backward);
				sprite.Visible = true;
				Attach(sprite, true);
			}
		}

		/// <summary>
		/// Stops the animation where it is.
		/// </summary>
		public void Stop()
		{
			lock (SyncRoot)
			{
				if (!running) return;
				running = false;
				Detach();
				System.Threading.Monitor.PulseAll(SyncRoot);
			}
		}

		/// <summary>
		/// Waits until the animation has ended (returns at once when it is not running).
		/// </summary>
		public void Join()
		{
			lock (SyncRoot)
			{
				while (running)
					System.Threading.Monitor.Wait(SyncRoot, 50);
			}
		}

		/// <summary>
		/// Moves the animation to a point of its pass.
		/// </summary>
		/// <param name="relativeTime">0 at the start of the pass, 1 at its end.</param>
		/// <param name="frameRelativeTime">The same point for frame changes.</param>
		/// <param name="backward">True while the pass runs from its end to its start.</param>
		public void Animate(double relativeTime, double frameRelativeTime, bool backward)
		{
			OnAnimate(relativeTime, frameRelativeTime, backward);
		}

		/// <summary>
		/// Binds the animator to <paramref name="value"/>; with <paramref name="installHandler"/>
		/// the animator is driven by the sprite's animation steps.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal virtual void Attach(XSprite value, bool installHandler)
		{
			lock (SyncRoot)
			{
				if (handlerInstalled) Detach();
				sprite = value;
				if (installHandler && sprite != null)
				{
					if (handler == null) handler = new XSpriteAnimateHandler(OnSpriteAnimate);
					sprite.BeforeAnimate += handler;
					handlerInstalled = true;
				}
			}
		}

		/// <summary>
		/// Unhooks the animator from its sprite's animation steps.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal virtual void Detach()
		{
			lock (SyncRoot)
			{
				if (handlerInstalled && sprite != null)
					sprite.BeforeAnimate -= handler;
				handlerInstalled = false;
			}
		}

		/// <summary>
		/// Applies one point of the pass to the sprite.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected abstract void OnAnimate(double relativeTime, double frameRelativeTime, bool backward);

		/// <summary>
		/// Recomputes what derived animators keep from their settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void UpdateAnimationInfo()
		{
		}

		private void OnSpriteAnimate(XSprite sender, double time, double timeDiff)
		{
			lock (SyncRoot)
			{
				if (!running) return;
				elapsed += timeDiff;
				if (elapsed < 0.0) return;

				double passes = elapsed / duration;
				double t;
				bool backward = false;
				bool finished = false;
				switch (phaseLoop)
				{
					case XAnimationLoop.Forward:
						t = passes - Math.Floor(passes);
						break;
					case XAnimationLoop.Backward:
						t = 1.0 - (passes - Math.Floor(passes));
						backward = true;
						break;
					case XAnimationLoop.PingPong:
						double phase = passes - 2.0 * Math.Floor(passes / 2.0);
						backward = phase > 1.0;
						t = backward ? 2.0 - phase : phase;
						break;
					default:
						finished = passes >= 1.0;
						t = finished ? 1.0 : passes;
						break;
				}
				if (loopCount > 0 && phaseLoop != XAnimationLoop.None && passes >= loopCount)
				{
					// The last loop ends where its pass ends: at the end going forward, at the
					// start going backward.
					finished = true;
					backward = phaseLoop == XAnimationLoop.Backward || (phaseLoop == XAnimationLoop.PingPong && loopCount % 2 == 0);
					t = backward ? 0.0 : 1.0;
				}
				Animate(t, t, backward);
				if (finished)
				{
					running = false;
					Detach();
					System.Threading.Monitor.PulseAll(SyncRoot);
				}
			}
		}
	}
}
