using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Speech.Synthesis;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.DirectX.DirectMusic;
using MELMEREN.XSpace;
using MELMEREN.XSpace.Design;
using MELMEREN.XUtility;
using RENSANIA;
using XSpriteCollection = MELMEREN.XSpace.XSprite.XSpriteCollection;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// Represents reading head of the Baltie.
	/// </summary>
	/// <remarks> Class <b>Baltie</b> simulates reading head which can go in all four directions (up, down,
	/// left, and right) and turns for 90 degrees, pick up, and conjure models. </remarks>
    public class Baltie : XDisposableObject
    {
    	#region Speed constants and limits

    	public const int DefaultSpeed = 5;

    	/// <summary> Minimal value of speed. </summary>
    	public const int MinSpeed = 0;

    	/// <summary> Maximal value of speed. </summary>
    	public const int MaxSpeed = 9;

    	/// <summary>
    	/// Any Speed above MaxSpeed turns on IsSuperSpeedy; 10 is the value SetSpeed uses for
    	/// infinity.
    	/// </summary>
    	public const int SuperSpeed = 10;

    	#endregion

		/// <summary>
		/// Turn deltas at or below this size are ignored by SetDirectionDelta.
		/// </summary>
		const float minDirectionDelta = 0.08726646f; // 5 degrees in radians

		/// <summary> Name of the configuration of the conjured models. </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public const String ConjureConfigName = "MELMEREN.Baltie.Baltie.Conjure";

		/// <summary> Position of conjured object when Baltie is placed in their cube. </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public const int DefaultConjureRelPos = 1;

		XSprite thisSprite;
		Character3D character;
		XAudioSprite soundSprite;

		BaltieSpace space;
        Vector3Int baltieCubePosition;
        float direction; // in radians
        bool visible;
		double speed;      // in 1/ms
		/// <summary>
		/// Suppresses animations and non-forced sounds.
		/// </summary>
		bool isSuperSpeedy; // only for InBaltie

		static readonly BaltieSounds DefaultSounds = new BaltieSounds();

		BaltieSounds sounds = DefaultSounds;

		bool soundsLoaded = false;

		bool soundsEnabled = true;
		bool soundsEnabledIfNotVisible = false;

		#region Colors

		/// <summary> Represents default color of all Baltie's components. </summary>
		public static readonly Color DefaultColor = Color.FromArgb(0x7B, 0x03, 0xC1);

		/// <summary> Represents default color of Baltie coat. </summary>
		public static readonly Color DefaultColorOfCoat = DefaultColor;

		/// <summary> Represents default color of Baltie Hat. </summary>
		public static readonly Color DefaultColorOfCap = DefaultColor;

		/// <summary> Represents default color of star on Baltie's cap. </summary>
		public static readonly Color DefaultColorOfCapStar = Color.FromArgb(0xDA, 0xAA, 0x44);

		/// <summary> Represents default color of Baltie skin. </summary>
		public static readonly Color DefaultColorOfSkin = Color.FromArgb(0xFF, 0xAE, 0x30);

		/// <summary> Represents default color of Baltie eyes. </summary>
		public static readonly Color DefaultColorOfEyeball = Color.FromArgb(0xFF, 0xFF, 0xFF);

		/// <summary> Represents default color of Baltie iris. </summary>
		public static readonly Color DefaultColorOfIris = Color.FromArgb(0x09, 0x00, 0xBC);

		/// <summary> Represents default color of Baltie eyebrows. </summary>
		public static readonly Color DefaultColorOfEyebrow = Color.FromArgb(0x7A, 0x47, 0x22);

		/// <summary>
		/// Original diffuse colours of the built-in mesh, in BaltieSpriteMaterialIndex order. Entry
		/// 1 is black and is used to find the cap.
		/// </summary>
		static readonly Color[] spriteMaterialInitialColor = new Color[]
		                                                     	{
																DefaultColorOfCoat, Color.FromArgb(0x00, 0x00, 0x00), DefaultColorOfCapStar,
																DefaultColorOfSkin, DefaultColorOfEyeball, DefaultColorOfIris, DefaultColorOfEyebrow,
		                                                     	};

		#endregion

		BaltieSpaceCubeLineBoxSpriteDecorator cubeDecorator;

		string name;

		bool verySlow;

		/// <summary>
		/// One entry per BaltieSpriteMaterialIndex, filled by ReplaceSpriteMaterials.
		/// </summary>
		readonly XMaterial[] spriteMaterial = new XMaterial[7];

		#region Animations

		XAnimationMeshSprite.AnimationHandler animationWalkHandler;
		XAnimationMeshSprite.AnimationHandler animationTurnHandler;

		/// <summary>
		/// The log range for the speed scale: 0 maps to 0.5 and 9 maps to 14 (speed units per ms).
		/// </summary>
		double MinLogSpeed = -0.3010299956639812; // log10(0.5)
		double MaxLogSpeed = 1.146128035678238; // log10(14)

		class AnimationWalkInfo : XAnimationMeshSprite.AnimationHandlerInfo
		{
			public Vector3 StartPos;
			public Vector3 PosDelta;
		}

		class AnimationTurnInfo : XAnimationMeshSprite.AnimationHandlerInfo
		{
			public float StartAngle;
			public float AngleDelta;
		}

		AnimationWalkInfo animationWalkInfo = new AnimationWalkInfo();
		AnimationTurnInfo animationTurnInfo = new AnimationTurnInfo();

		struct GoAnimRelTime
		{
			public double From;
			public double Duration;

			public GoAnimRelTime(double from, double duration)
			{
				From = from;
				Duration = duration;
			}
		}
		
		static readonly GoAnimRelTime[] goAnimTimeFwd = new GoAnimRelTime[] {
		                                                                     	new GoAnimRelTime(0, 1),
		                                                                     	new GoAnimRelTime(1, 1),
		                                                                     	new GoAnimRelTime(2, 1),
		                                                                     	new GoAnimRelTime(3, 1),
		                                                                     };
		static readonly GoAnimRelTime[] goAnimTimeBwd = new GoAnimRelTime[] {
		                                                                     	new GoAnimRelTime(4, -1), // Means: Change playback direction.
		                                                                     	new GoAnimRelTime(3, -1),
		                                                                     	new GoAnimRelTime(2, -1),
		                                                                     	new GoAnimRelTime(1, -1),
		                                                                     };

		#endregion

		#region Character

		/// <summary>
		/// This class represents 3D mesh, sprite, or model of Baltie.
		/// </summary>
		public abstract class Character3D
		{
			/// <summary> Default names of animations. </summary>
			public const string DefaultAnimationConjureName = "Conjure";
			public const string DefaultAnimationFlyUpName = "FlyUp";
			public const string DefaultAnimationFlyDownName = "FlyDown";
			public const string DefaultAnimationWalkName = "Walk";

			/// <summary> Default rate of Baltie animation. </summary>
			public const double DefaultAnimationSpeed = 1.0;

			/// <summary> The length of step animation cycle. </summary>
			public const float DefaultAnimationWalkStepLength = 0.5f;

			#region Animation fields

			string animationConjureName;
			string animationFlyUpName;
			string animationFlyDownName;
			string animationWalkName;

			/// <summary> The animation number in animation set. </summary>
			/// <value> This animation is used when Baltie is conjuring, unconjuring, or reconjuring  -1 if there is not animation with such name. </value>
			internal int animationConjure;

			/// <summary> The animation number in animation set. </summary>
			/// <value> This animation is used when Baltie is flying up by more than two cubes, -1 if there is not animation with such name. </value>
			internal int animationFlyUp;

			/// <summary> The animation number in animation set. </summary>
			/// <value> This animation is used when Baltie is flying down by more than two cubes, -1 if there is not animation with such name. </value>
			internal int animationFlyDown;

			/// <summary> The animation number in animation set. </summary>
			/// <value> It is default animation if such one exists, -1 if there is not animation with such name. </value>
			internal int animationWalk;

			/// <summary> The period of <see cref="animationConjure"/>. </summary>
			internal double animationConjureTime;

			/// <summary> The period of <see cref="animationFlyUp"/>. </summary>
			internal double animationFlyUpTime;

			/// <summary> The period of <see cref="animationFlyDown"/>. </summary>
			internal double animationFlyDownTime;

			/// <summary> The period of <see cref="animationWalk"/>. </summary>
			internal double animationWalkTime;

			#endregion

			double animationSpeed;
			float animationWalkStepLength;

			/// <summary> Initializes a new instance of the <b>Baltie.Character3D</b> class. </summary>
			protected Character3D()
			{
				animationConjureTime = DefaultAnimationConjureTime;
				animationFlyUpTime = DefaultAnimationFlyUpTime;
				animationFlyDownTime = DefaultAnimationFlyDownTime;
				animationWalkTime = DefaultAnimationWalkTime;

				AnimationConjureName = DefaultAnimationConjureName;
				AnimationFlyUpName = DefaultAnimationFlyUpName;
				AnimationFlyDownName = DefaultAnimationFlyDownName;
				AnimationWalkName = DefaultAnimationWalkName;

				AnimationSpeed = DefaultAnimationSpeed;
				AnimationWalkStepLength = DefaultAnimationWalkStepLength;
			}

			/// <summary> Creates a new sprite of <b>XSprite</b> class which represents Baltie. </summary>
			/// <returns> A new sprite of <b>XSprite</b> class which represents Baltie. </returns>
			public abstract XSprite CreateSprite();

			double defaultAnimationConjureTime = 4.0 / 3.0;
			double defaultAnimationFlyUpTime = 4.0 / 3.0;
			double defaultAnimationFlyDownTime = 4.0 / 3.0;
			/// <summary>
			/// The walk default is two of the other cycles, because one walk cycle covers two
			/// strides (4 quarters).
			/// </summary>
			double defaultAnimationWalkTime = 4.0 / 3.0 * 2;

			/// <summary>
			/// Gets or sets the name of flying up animation in animation set of this character.
			/// </summary>
			/// <value>
			/// This animation is used when Baltie is flying up by more than two cubes.
			/// </value>
			public string AnimationFlyUpName
			{
				get { return animationFlyUpName; }
				set { animationFlyUpName = value; }
			}

			/// <summary>
			/// Gets or sets the name of flying down animation in animation set of this character.
			/// </summary>
			/// <value> The animation is used when Baltie is flying down by more than two cubes. </value>
			public string AnimationFlyDownName
			{
				get { return animationFlyDownName; }
				set { animationFlyDownName = value; }
			}

			/// <summary>
			/// Gets or sets the name the default animation in animation set of this character.
			/// </summary>
			/// <value> This animation is used when Baltie is walking. </value>
			public string AnimationWalkName
			{
				get { return animationWalkName; }
				set { animationWalkName = value; }
			}

			/// <summary>
			/// Gets or sets the name of conjuring animaton in animation set of this character.
			/// </summary>
			/// <value>
			/// This animation is used when Baltie is conjuring, unconjuring, or reconjuring.
			/// </value>
			public string AnimationConjureName
			{
				get { return animationConjureName; }
				set { animationConjureName = value; }
			}

			/// <summary> Gets or sets the value that indicates distance in meters of one cycle of the <see cref="AnimationWalk"/>. </summary>
			/// <value> The distance walked by Baltie in meters during default animation cycle. </value>
			public float AnimationWalkStepLength
			{
				get { return animationWalkStepLength; }
				set { animationWalkStepLength = value; }
			}

			/// <summary> Gets or sets the rate at which the animation of this sprite plays relative to its parent. </summary>
			/// <value> It must be double greater or equals zero, and 1.0 ratio represents regular animation speed. </value>
			public double AnimationSpeed
			{
				get { return animationSpeed; }
				set { animationSpeed = value; }
			}

			/// <summary>
			/// Gets a value that indicates time in seconds of one cycle of the default animation of this character.
			/// </summary>
			/// <value>
			/// If the sprite has not been created yet, value of <b>AnimationWalkTime</b> property is equal to the value of <see cref="DefaultAnimationWalkTime"/> property.
			/// </value>
			public double AnimationWalkTime
			{
				get { return animationWalkTime; }
			}

			/// <summary>
			/// Gets a value that indicates time in seconds of one cycle of the flying down animation of this character.
			/// </summary>
			/// <value>
			/// If the sprite has not been created yet, value of <b>AnimationFlyDownTime</b> property is equal to the value of <see cref="DefaultAnimationFlyDownTime"/> property.
			/// </value>
			public double AnimationFlyDownTime
			{
				get { return animationFlyDownTime; }
			}

			/// <summary>
			/// Gets a value that indicates time in seconds of one cycle of the flying up animation of this character.
			/// </summary>
			/// <value>
			/// If the sprite has not been created yet, value of <b>AnimationFlyUpTime</b> property is equal to the value of <see cref="DefaultAnimationFlyUpTime"/> property.
			/// </value>
			public double AnimationFlyUpTime
			{
				get { return animationFlyUpTime; }
			}

			/// <summary>
			/// Gets a value that indicates time in seconds of one cycle of the conjuring animation of this character.
			/// </summary>
			/// <value>
			/// If the sprite has not been created yet, value of <b>AnimationConjureTime</b> property is equal to the value of <see cref="DefaultAnimationConjureTime"/> property.
			/// </value>
			public double AnimationConjureTime
			{
				get { return animationConjureTime; }
			}

			/// <summary>
			/// Gets a value that indicates the number of walking default animation in animation set of this character.
			/// </summary>
			/// <value>
			/// -1 if there is not such animation.
			/// </value>
			public int AnimationWalk
			{
				get { return animationWalk; }
			}

			/// <summary>
			/// Gets a value that indicates the number of flying down animation in animation set of this character.
			/// </summary>
			/// <value>
			/// -1 if there is not such animation.
			/// </value>
			public int AnimationFlyDown
			{
				get { return animationFlyDown; }
			}

			/// <summary>
			/// Gets a value that indicates the number of flying up animation in animation set of this character.
			/// </summary>
			/// <value>
			/// -1 if there is not such animation.
			/// </value>
			public int AnimationFlyUp
			{
				get { return animationFlyUp; }
			}

			/// <summary>
			/// Gets a value that indicates the number of conjuring animation in animation set of this character.
			/// </summary>
			/// <value>
			/// -1 if there is not such animation.
			/// </value>
			public int AnimationConjure
			{
				get { return animationConjure; }
			}

			/// <summary>
			/// Gets or sets a value that indicates time in seconds of one cycle of the default animation of the walking. 
			/// </summary>
			/// <value>
			/// This time is used when there is no animation in animation set named <see cref="AnimationWalkName"/> or
			/// <see cref="AnimationWalkName"/> is empty string.
			/// </value>
			public double DefaultAnimationWalkTime
			{
				get { return defaultAnimationWalkTime; }
				set { defaultAnimationWalkTime = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates time in seconds of one cycle of the default animation of the flying down. 
			/// </summary>
			/// <value>
			/// This time is used when there is no animation in animation set named <see cref="AnimationFlyDownName"/> or
			/// <see cref="AnimationFlyDownName"/> is empty string.
			/// </value>
			public double DefaultAnimationFlyDownTime
			{
				get { return defaultAnimationFlyDownTime; }
				set { defaultAnimationFlyDownTime = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates time in seconds of one cycle of the default animation of the flying up. 
			/// </summary>
			/// <value>
			/// This time is used when there is no animation in animation set named <see cref="AnimationFlyUpName"/> or
			/// <see cref="AnimationFlyUpName"/> is empty string.
			/// </value>
			public double DefaultAnimationFlyUpTime
			{
				get { return defaultAnimationFlyUpTime; }
				set { defaultAnimationFlyUpTime = value; }
			}

			/// <summary>
			/// Gets or sets a value that indicates time in seconds of one cycle of the default animation of the conjuring. 
			/// </summary>
			/// <value>
			/// This time is used when there is no animation in animation set named <see cref="AnimationConjureName"/> or
			/// <see cref="AnimationConjureName"/> is empty string.
			/// </value>
			public double DefaultAnimationConjureTime
			{
				get { return defaultAnimationConjureTime; }
				set { defaultAnimationConjureTime = value; }
			}

			/// <summary>
			/// This method is called by <b>CreateSprite</b> method to complete sprite creation.
			/// </summary>
			/// <param name="thisSprite"> A sprite which was created. </param>
			protected virtual void InitializeSprite(XSprite thisSprite)
			{
				animationConjure = thisSprite.GetAnimationIndex(AnimationConjureName);
				animationFlyDown = thisSprite.GetAnimationIndex(AnimationFlyDownName);
				animationFlyUp = thisSprite.GetAnimationIndex(AnimationFlyUpName);
				animationWalk = thisSprite.GetAnimationIndex(AnimationWalkName);

				AnimationSet[] animSets = thisSprite.Animations;
				bool animationFound = false;

				#region Reads animations durations

				// Each clip's period is read only for a valid index; a missing name gives -1 and
				// the default time is used instead.
				if (AnimationConjure >= 0 && animSets.Length > AnimationConjure)
				{
					animationConjureTime = animSets[AnimationConjure].Period;
					animationFound = true;
				}
				else
					animationConjureTime = DefaultAnimationConjureTime;

				if (AnimationFlyDown >= 0 && animSets.Length > AnimationFlyDown)
				{
					animationFlyDownTime = animSets[AnimationFlyDown].Period;
					animationFound = true;
				}
				else
					animationFlyDownTime = DefaultAnimationFlyDownTime;

				if (AnimationFlyUp >= 0 && animSets.Length > AnimationFlyUp)
				{
					animationFlyUpTime = animSets[AnimationFlyUp].Period;
					animationFound = true;
				}
				else
					animationFlyUpTime = DefaultAnimationFlyUpTime;

				if (AnimationWalk >= 0 && animSets.Length > AnimationWalk)
				{
					animationWalkTime = animSets[AnimationWalk].Period;
					animationFound = true;
				}
				else
					animationWalkTime = DefaultAnimationWalkTime;

				// If none of the named clips exist but the mesh has animations, the first one
				// becomes the walk clip and its name replaces AnimationWalkName.
				if (!animationFound && animSets.Length > 0)
				{ // Throws away names and select the first animation.
					animationWalk = 0;
					animationWalkTime = animSets[AnimationWalk].Period;
					AnimationWalkName = animSets[AnimationWalk].Name;
				}

				#endregion
			}
		}

		/// <summary>
		/// This class represents 3D mesh character of Baltie.
		/// </summary>
		public abstract class MeshCharacter3D : Character3D
		{
			/// <summary>
			/// Gets the Direct3D mesh encapsulated by this character.
			/// </summary>
			/// <value>
			/// One of <b>XMeshModel.Mesh</b>, or <b>XAnimationMeshModel.Mesh</b>, or <b>XAnimationMesh.Mesh</b>.
			/// </value>
			public abstract object Mesh { get; }
		}

		/// <summary>
		/// This class represents default character of Baltie.
		/// </summary>
		public sealed class BaltieMeshCharacter3D : MeshCharacter3D
		{
			#region Static Part

			static XAnimationMesh preCreatedBaltieMesh;

			static bool BaltieMeshCreated
			{
				get { return baltieMeshCreated; }
			}

			static bool baltieMeshCreated = false;

			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public static XAnimationMesh CreateBaltieMesh()
			{
				// The flag is set before the slow load so InitializeBaltieMesh does not queue a
				// second background load.
				baltieMeshCreated = true;
				// Creates animation mesh from the Direct3D animation resource X specification of Baltie.
				return XSpace.XSpace.CreateAnimationMesh(typeof(Baltie), "RENSANIA.Models.Baltie.x",
                    XMaterialCullMode.CounterClockwise | XMaterialCullMode.None);
			}

			static object baltieMeshLoad = new object();

			#endregion

			/// <summary> The model filename of the default Baltie mesh. </summary>
			public const string BaltieModelName = "MELMEREN.53.sgpm";
			/// <summary> Default animation walk name. </summary>
			public const string BaltieAnimationWalkName = "Go";

			XAnimationMesh baltieMesh;

			/// <summary> Initializes a new instance of the <b>Baltie.BaltieMeshCharacter3D</b> class.</summary>
			/// This constructor initializes default animation walk name to the value equal to
			/// the value of <see cref="BaltieAnimationWalkName"/> constant.
			public BaltieMeshCharacter3D()
			{
				AnimationWalkName = BaltieAnimationWalkName;
			}

			/// <summary>
			/// This method is implemented in the <b>BaltieMeshCharacter3D</b> class.
			/// </summary>
			/// <returns> 
			/// An object of <b>XAnimationMeshSprite</b> class encapsulated an <b>XAnimationMesh</b> object
			/// represented animation mesh of Baltie.
			/// </returns>
			public override XSprite CreateSprite()
			{
				XSprite thisSprite = new XAnimationMeshSprite(BaltieMesh, false);
				InitializeSprite(thisSprite);
				return thisSprite;
			}

			/// <summary>
			/// It gets an object of the <b>XAnimationMesh</b> class, which represents
			/// animation mesh of Baltie.
			/// </summary>
			public XAnimationMesh BaltieMesh
			{
				get // initializes on demand
				{
					// The mesh is reloaded if its animation controller has been disposed, for
					// example after a previous sprite using it was disposed.
					if (baltieMesh == null || baltieMesh.AnimationController.Disposed)
						lock (baltieMeshLoad)
						{
							// A mesh preloaded on the thread pool is handed to the first caller
							// only. Later characters load their own mesh.
							if (preCreatedBaltieMesh != null)
							{
								baltieMesh = preCreatedBaltieMesh;
								preCreatedBaltieMesh = null;
							}
							else
							{
								baltieMesh = CreateBaltieMesh();
							}
						}
					return baltieMesh;
				}
			}

			internal static void InitializeBaltieMesh()
			{
				if (!BaltieMeshCreated)
				{
					// Preloading runs on a thread-pool thread; the lock in BaltieMesh makes a
					// foreground request wait for it rather than loading twice.
					ThreadPool.QueueUserWorkItem(new WaitCallback(InitializeBaltieMeshAsync));
				}
			}

			static void InitializeBaltieMeshAsync(Object sync)
			{
				lock (baltieMeshLoad)
				{
					// The flag is checked again inside the lock because a foreground load may have
					// started after this work item was queued.
					if (!BaltieMeshCreated)
						preCreatedBaltieMesh = CreateBaltieMesh();
				}
			}

			/// <summary> Returns the mesh encapsulated by this character. </summary>
			/// <returns> <see cref="BaltieMesh"/> property. </returns>
			public override Object Mesh
			{
				get { return BaltieMesh; }
			}
		}

		/// <summary>
		/// This class represents a custom mesh character of Baltie.
		/// </summary>
		public class CustomMeshCharacter3D : MeshCharacter3D
		{
			Object mesh;

			/// <summary>
			/// Initializes a new instance of the <see cref="CustomMeshCharacter3D"/> class.
			/// </summary>
			public CustomMeshCharacter3D() : base()
			{
			}

			/// <summary>
			/// Creates new sprite of the <b>XAnimationMeshSprite</b> or <b>XMeshSprite</b> encapsulated
			/// an <b>XAnimationMesh</b> or <b>XMesh</b> object, depending to type of mesh this character encapsulates.
			/// </summary>
			/// <returns>
			/// A sprite of the <b>XAnimationMeshSprite</b> class encapsulated an <b>XAnimationMesh</b> object or
			/// a sprite of the <b>XMeshSprite</b> class encapsulated an <b>XMesh</b> object depending
			/// to type of mesh this character encapsulates.
			/// </returns>
			/// <exception cref="NotSupportedException">
			/// The mesh is not one of <b>XMaterialMesh</b>, or <b>XAnimationMesh</b>.
			/// </exception>
			public override XSprite CreateSprite()
			{
				XSprite sprite = null;
				if (mesh is XAnimationMesh)
					sprite = new XAnimationMeshSprite((XAnimationMesh)mesh, false);
				else if (mesh is XMaterialMesh)
					sprite = new XMeshSprite((XMaterialMesh)mesh);

				// Any other mesh type, including a mesh that was never set, ends here.
				if (sprite == null)
					throw new NotSupportedException();
				InitializeSprite(sprite);
				return sprite;
			}

			/// <summary> Returns the mesh encapsulated by this character. </summary>
			/// <returns> A mesh encapsulated by this character. </returns>
			public override object Mesh
			{
				get { return mesh; }
			}

            /// <summary> Sets a value indicating the mesh encapsulated by this character. </summary>
		    /// <value> A mesh encapsulated by this character. </value>
		    /// <remarks>
		    /// The <paramref name="mesh"/> must be one of <b>XMaterialMesh</b>, or <b>XAnimationMesh</b>.
		    /// </remarks>
			protected void SetMesh(object mesh)
			{
				if (mesh == null)
					throw new ArgumentNullException("mesh");
				this.mesh = mesh;
			}
		}

		/// <summary>
		/// This class represents 3D sprite character of Baltie.
		/// </summary>
		public class XSpriteCharacter3D : Character3D
		{
			private XSprite sprite;

			/// <summary> Initializes a new instance of the <b>Baltie.XSpriteCharacter3D</b> class. </summary>
			/// <param name="sprite"> A sprite of the <b>XSprite</b> class encapsulated an object of any type. </param>
			public XSpriteCharacter3D(XSprite sprite)
			{
				if (sprite == null)
					throw new ArgumentNullException("sprite");
				this.sprite = sprite;
			}

			/// <summary> Returns the sprite encapsulated by this character. </summary>
			/// <returns> A sprite encapsulated by this character and specified in its constructor. </returns>
			public override XSprite CreateSprite()
			{
				return sprite;
			}

			/// <summary>
			/// <b>XSpriteCharacter3D</b> class doesn't implement this method which do nothing.
			/// </summary>
			protected override void InitializeSprite(XSprite thisSprite)
			{
			}
		}

		/// <summary>
		/// This class represents character of Baltie read from model.
		/// </summary>
		public class XModelCharacter3D : CustomMeshCharacter3D
		{
			XModel model;

			/// <summary> 
			/// Initializes a new instance of the <b>XModelCharacter3D</b> class with model named
			/// <paramref name="modelName"/>.
			/// </summary>
			/// <param name="modelName"> Name of the model. </param>
			/// <exception cref="ArgumentNullException">
			/// The <paramref name="modelName"/> is a null reference (<b>Nothing</b> in Visual Basic).
			/// </exception>
			public XModelCharacter3D(string modelName)
				: base()
			{
				if (modelName == null)
					throw new ArgumentNullException("modelName");

				// The built-in model's walk clip is named "Go", not the default "Walk".
				if (modelName == BaltieMeshCharacter3D.BaltieModelName)
					AnimationWalkName = BaltieMeshCharacter3D.BaltieAnimationWalkName;

				model = Baltie.GetModel(modelName);
				SetModel(model);
			}

            /// <summary>
			/// Initializes a new instance of the <b>XModelCharacter3D</b>
			/// class with model encapsulated by an instance of the <b>Model</b> class.
			/// </summary>
			/// <param name="model"> A model to copy model data from. </param>
			/// <exception cref="ArgumentNullException">
			/// The <paramref name="model"/> is a null reference (<b>Nothing</b> in Visual Basic).
			/// </exception>
			public XModelCharacter3D(XModel model)
				: base()
			{
				if (model == null)
					throw new ArgumentNullException("model");
				SetModel(model);
			}

			/// <summary> Creates a new sprite which represents Baltie. </summary>
			/// <returns> A new sprite created from the model or from its mesh. </returns>
			public override XSprite CreateSprite()
			{
				XSprite sprite = null;
				// A model that is not an XMeshModel leaves Mesh unset, so the sprite comes from
				// the model itself.
				if (Mesh == null)
					sprite = model.CreateSprite();
				else
					sprite = base.CreateSprite();
				// Model-based characters are turned 180 degrees, in addition to the pi offset
				// applied to every Baltie sprite.
				sprite.RotateDgr(XSpaceUtility.AxisY, 180);
				return sprite;
			}

			/// <summary> Used for setting the model in the constructor. </summary>
			/// <param name="model"> The model to copy model data from. </param>
		    /// <exception cref="ArgumentNullException">
		    /// The <paramref name="model"/> is a null reference (<b>Nothing</b> in Visual Basic).
		    /// </exception>
		    protected void SetModel(XModel model)
			{
				if (model == null)
					throw new ArgumentNullException("model");
				this.model = model;

				if (model is XMeshModel)
				{
					Object mesh = ((XMeshModel)model).Mesh;

					if (mesh is XAnimationMesh)
						SetMesh(mesh);
					else if (mesh is XMaterialMesh)
						SetMesh(mesh);
					else
						throw new ArgumentException("model");
				}
			}

			/// <summary> Gets the model encapsulated by this character. </summary>
			/// <returns> A model encapsulated by this character. </returns>
			public XModel Model
			{
				get { return model; }
			}
		}

		#endregion

		static Baltie()
		{
			// The default conjure config is aligned on the bottom centre of the model, so conjured
			// objects stand on the cube floor.
			ConjureDefaultConfig.Name = ConjureConfigName;
			ConjureDefaultConfig.AlignPoint = XRelativePoint.YMinCenter;
		}

		internal Baltie
			(String name, Color color, Vector3Int position, bool visibility, float direction)
		{
			Name = name;

			InitSprite();

			Color = color;
			__SetPosition(position);
			__SetVisible(visibility);
			__SetDirection(direction);
			Speed = DefaultSpeed;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Baltie"/> class.
		/// </summary>
        /// <seealso cref="DefaultColor"/>
        /// <seealso cref="DefaultColorOfCoat"/>
        /// <seealso cref="DefaultColorOfCap"/>
        /// <seealso cref="DefaultColorOfCapStar"/>
        /// <seealso cref="DefaultColorOfSkin"/>
        /// <seealso cref="DefaultColorOfEyeball"/>
        /// <seealso cref="DefaultColorOfIris"/>
        /// <seealso cref="DefaultColorOfEyebrow"/>
        public Baltie(String name, Color color)
            : this(name, color, Vector3Int.Empty, false, 0f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Baltie"/> class with Baltie Color set to <see cref="DefaultColor"/>.
        /// </summary>
        /// <param name="name"> Name of the Baltie and of Baltie's sprite. </param>
        /// <seealso cref="DefaultColor"/>
        /// <seealso cref="DefaultColorOfCoat"/>
        /// <seealso cref="DefaultColorOfCap"/>
        /// <seealso cref="DefaultColorOfCapStar"/>
        /// <seealso cref="DefaultColorOfSkin"/>
        /// <seealso cref="DefaultColorOfEyeball"/>
        /// <seealso cref="DefaultColorOfIris"/>
        /// <seealso cref="DefaultColorOfEyebrow"/>
        public Baltie(String name)
            : this(name, Baltie.DefaultColor)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Baltie"/> class with empty name.
        /// </summary>
        /// <param name="color">
        /// The color used for coloring Baltie's coat and cap.
        /// </param>
        /// <seealso cref="DefaultColor"/>
        /// <seealso cref="DefaultColorOfCoat"/>
        /// <seealso cref="DefaultColorOfCap"/>
        /// <seealso cref="DefaultColorOfCapStar"/>
        /// <seealso cref="DefaultColorOfSkin"/>
        /// <seealso cref="DefaultColorOfEyeball"/>
        /// <seealso cref="DefaultColorOfIris"/>
        /// <seealso cref="DefaultColorOfEyebrow"/>
        public Baltie(Color color)
            : this(string.Empty, color)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Baltie"/> class with empty name and Baltie Color set to <see cref="DefaultColor"/>.
        /// </summary>
        /// <seealso cref="DefaultColor"/>
        /// <seealso cref="DefaultColorOfCoat"/>
        /// <seealso cref="DefaultColorOfCap"/>
        /// <seealso cref="DefaultColorOfCapStar"/>
        /// <seealso cref="DefaultColorOfSkin"/>
        /// <seealso cref="DefaultColorOfEyeball"/>
        /// <seealso cref="DefaultColorOfIris"/>
        /// <seealso cref="DefaultColorOfEyebrow"/>
        public Baltie()
            : this(string.Empty)
        {
        }

        #region Character

        /// <summary>
        /// Gets or sets the character of Baltie(reading head).
        /// </summary>
        public Character3D Character
        {
            get { return character; }
            // Null keeps the current character but still rebuilds the sprite through SetCharacter.
            set { SetCharacter(value ?? character); }
        }

        /// <summary>
        /// Sets new character of the Baltie.
        /// </summary>
        /// <param name="modelName"> The name of the model representing character of the Baltie. </param>
        public void SetCharacter(string modelName)
        {
            SetCharacter(new XModelCharacter3D(modelName));
        }

        /// <summary>
        /// Sets new character of the Baltie.
        /// </summary>
        /// <param name="model"> The model representing character of the Baltie. </param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetCharacter(XModel model)
        {
            SetCharacter(new XModelCharacter3D(model));
        }

        /// <summary>
        /// Sets new character of the Baltie.
        /// </summary>
        /// <param name="sprite"> The sprite representing character of the Baltie. </param>
        public void SetCharacter(XSprite sprite)
        {
            SetCharacter(new XSpriteCharacter3D(sprite));
        }

        /// <summary>
        /// Sets new character of the Baltie.
        /// </summary>
        /// <param name="character"> A character of the Baltie to set. </param>
        /// <remarks>
        /// This method is the only way to replace sprite representation of the Baltie at runtime.
        /// The Baltie encapsulates created from given character object of the <b>XSprite</b> class.
        /// Visibility and decorators of the replaced sprite are preserved by copying them
        /// to the new sprite.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetCharacter(Character3D character)
        {
            if (character == null)
                throw new ArgumentNullException("character");

            // The whole sprite swap is under SyncRoot, so no command sees a half-built sprite.
            lock (SyncRoot)
            {
                WaitForKeyIfIsVerySlow();
                XSprite oldSprite = thisSprite;
                BaltieSpace parent = null;
                bool visible = false;
                IXSpriteDecorator[] decorators = null;

                if (oldSprite != null)
                {
                    parent = Space;
                    visible = oldSprite.Visible;
                    // Decorators are detached before Dispose so they survive and can be attached
                    // to the new sprite below.
                    decorators = oldSprite.Decorators;
                    foreach (IXSpriteDecorator d in decorators)
                        oldSprite.RemoveDecorator(d);
                    // The old sprite is disposed before the new one is created, so only one native
                    // sprite exists at a time.
                    oldSprite.Dispose(); // Disposes it to destroy native sprite and release memory!
                }

                thisSprite = character.CreateSprite();
				// This attribute is what GetBaltieFromSprite and IsBaltieSprite read back; without
				// it the sprite is not recognised as a Baltie.
				thisSprite.Attributes[typeof(Baltie)] = this;
                thisSprite.Name = typeof(Baltie).FullName;
                // Orientation is reapplied from the logical direction because the new sprite
                // starts unrotated.
                __ThisSpriteSetOrientation(thisSprite, direction);
                thisSprite.Visible = visible;

                if (decorators != null)
                    foreach (IXSpriteDecorator d in decorators)
                        thisSprite.AddDecorator(d);

                // The pivot is moved up by the model's lowest point, so positions given as the
                // cube's YMinCenter put the character's feet on the cube floor.
                thisSprite.PivotLocalPositionY = -Sprite.BoundingVolume.GetPoint(XRelativePoint.YMinCenter).Y;

				XScene.SetPersistent(thisSprite, false);

				// Only the built-in mesh has its materials replaced, so Color and the other colour
				// properties index spriteMaterial. With any other character those entries keep
				// whatever the last built-in mesh set.
				if (character is BaltieMeshCharacter3D)
					ReplaceSpriteMaterials(this.thisSprite);

				this.character = character;

                // Re-adding to the space it was in puts the new sprite back where the old one was.
                // With no previous sprite, the parent stays null and nothing is added.
                if (parent != null)
                    parent.Add(this); 
            }
        }

        #endregion

		#region Sounds

		/// <summary>
		/// Gets or sets an object of type <b>BaltieSounds</b> which holds sound samples of Baltie.
		/// </summary>
		[Browsable(false)]
		public BaltieSounds Sounds
		{
			get 
			{
				// Double-checked loading: the flag is read without the lock, then again under it,
				// so InitSounds runs once per Baltie.
				if (!soundsLoaded)
					lock (SyncRoot)
						if (!soundsLoaded)
							InitSounds();
				return sounds;
			}
			set
			{
				lock (SyncRoot)
					sounds = value;
			}
		}

		/// <summary>
		/// Causes the Baltie to wait.
		/// </summary>
		/// <param name="timeDelta">
		/// Time to wait in seconds; a negative value waits until the running program is aborted.
		/// </param>
		public void Wait(double timeDelta)
		{
			if (timeDelta < 0)
			{
				while (true)
				{
					// A negative time never returns normally. It polls every 250 ms, and only
					// CheckAbort can end the loop.
					Thread.Sleep(250);
					XSpace.XSpace.CheckAbort();
				}
			}
			lock (SyncRoot)
			{
				if (timeDelta > 0)
				{
					XTimer timer = Timer;
					// Waits on the sprite's timer relative to its current sample time. Zero
					// returns at once, apart from taking the lock.
					timer.WaitTill(timer.SampleTime + timeDelta);
				}
			}
		}

		/// <summary>
		/// Causes the Baltie to wait.
		/// </summary>
		/// <param name="millisecondsTime"> Time to wait in milliseconds. </param>
		public void WaitMs(int millisecondsTime)
		{
			// Milliseconds are converted to seconds; for example, 1500 becomes 1.5. Negative
			// values therefore also wait forever.
			Wait(millisecondsTime / 1000f);
		}

		/// <summary> Gets a value indicating whether Baltie is currently animating. </summary>
		/// <remarks> This method is implemented by retrieving value of the not <see cref="IsSuperSpeedy"/> property. </remarks>
		bool IsAnimatingInternal
		{
			get { return !IsSuperSpeedy; }
		}

		/// <summary>
		/// Gets a rate of Baltie animation calculated using <see cref="SpeedD"/> and <see cref="Character3D.AnimationSpeed"/>.
		/// </summary>
		/// <value> double greater than zero. </value>
		double AnimationSpeedInternal
		{
			get
			{
				// A zero SpeedD would stop the animation clock, so the default rate is used
				// instead. SpeedD can only be 0 through SpeedD or XmlRead, because the Speed
				// setter never stores 0.
				if (speed == 0)
					return DefaultSpeedD * character.AnimationSpeed;
				else
					return speed * character.AnimationSpeed;
			}
		}

		void PlayAnimation(int anim, double animPos, double duration,
			XAnimationMeshSprite.AnimationHandler handler, XAnimationMeshSprite.AnimationHandlerInfo info)
		{
			if (!IsAnimatingInternal)
				return;
			XAnimationMeshSprite.HandlePlayAnimation(Sprite as XAnimationMeshSprite, anim, animPos, duration, AnimationSpeedInternal, handler, info);
		}

		void PlayAnimationEnd()
		{
			if (!IsAnimatingInternal)
				return;
			if (IsAnimationMeshSprite)
			{
				((XAnimationMeshSprite)Sprite).AnimationController.SetTrackPosition(0, 0);
				((XAnimationMeshSprite)Sprite).UpdateAnimation();
			}
		}

		bool usingConjuringMaterialAnimation = true;

		/// <summary>
		/// Creates and initializes objects which represents Baltie sound samples to play with.
		/// </summary>
		void InitSounds()
		{
			if (!soundsLoaded)
			{
				IXApplicationService appService = XServiceManager.Services[typeof(IXApplicationService)] as IXApplicationService;
				// Audio is bound to the application's main form when an application service
				// provides one.
				if (appService != null && appService.ApplicationMainForm != null)
					Audio.Initialize(appService.ApplicationMainForm);
				else
					Audio.Initialize();
			}

			if (!soundsLoaded)
			{
				if (Audio.IsInitialized)
				{
					// The flag is set only once audio initialised. If it failed, every later
					// PlaySound retries initialisation.
					soundsLoaded = true;

					// DefaultSounds is shared by all Baltie instances, so it is filled once under
					// a type-wide lock. Show being non-null marks the set as loaded.
					lock (typeof(Baltie))
					{
						if (DefaultSounds[BaltieSound.Show] == null)
						{
							DefaultSounds[BaltieSound.Show] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.Show.wav");
							DefaultSounds[BaltieSound.Hide] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.Hide.wav");

							DefaultSounds[BaltieSound.Step] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.Step.wav");
							DefaultSounds[BaltieSound.TurnLeft] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.TurnLeft.wav");
							DefaultSounds[BaltieSound.TurnRight] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.TurnRight.wav");

							DefaultSounds[BaltieSound.Wait] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.Wait.wav");

							DefaultSounds[BaltieSound.Conjure] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.Conjure.wav");
							DefaultSounds[BaltieSound.ConjureWithoutCloudlet] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.ConjureWithoutCloudlet.wav");

							DefaultSounds[BaltieSound.ErrorMessage] = new MusicSegment(typeof(Baltie), "RENSANIA.Audio.ErrorMessage.wav");
						}
					}

					lock (SyncRoot)
					{
						// The audio sprite is added as a child of the current Baltie sprite, and
						// only once per Baltie.
						if (soundSprite == null)
						{
							soundSprite = new XAudioSprite();
							soundSprite.Volume = Audio.VolumeMax;
							thisSprite.Add(soundSprite);
						}
					}
				}
			}
		}

		#endregion

		#region ReplaceSpriteMaterials

		/// <summary>
		/// Replaces a material of each material subset in the Direct3D mesh  encapsulated
		/// by animation mesh sprite or animation mesh sprite child sprites which is detected
		/// by comparison of their diffuse colors to material initial colors.
		/// </summary>
		/// <param name="s"> A sprite to replace materials in. </param>
		void ReplaceSpriteMaterials(XSprite s)
		{
			int index = 0;
			// Materials are found by matching the mesh's original diffuse colours in
			// spriteMaterialInitialColor. The array order must match BaltieSpriteMaterialIndex,
			// because GetMaterial indexes spriteMaterial by that enum.
			spriteMaterial[index] = null;
			// Coat and cap require at least one texture layer, because Layers[0] is changed to
			// colour-alpha blending right after.
			ReplaceSpriteMaterial(s, spriteMaterialInitialColor[index], 1, ref spriteMaterial[index]);
			XMaterial material = spriteMaterial[index];
			material.Layers[0].Operation = XTextureLayerOperation.ColorAlphaBlending;
			
			index++;
			spriteMaterial[index] = null;
			ReplaceSpriteMaterial(s, spriteMaterialInitialColor[index], 1, ref spriteMaterial[index]);
			material = spriteMaterial[index];
			material.Layers[0].Operation = XTextureLayerOperation.ColorAlphaBlending;
			// The cap is found by its original black diffuse colour and then given the default cap
			// colour, so it can be recoloured separately from the coat.
			material.DiffuseColor = material.AmbientColor = DefaultColorOfCap;
			
			index++;
			for (int last = 7 - 1; index <= last; index++)
			{
				spriteMaterial[index] = null;
				// The remaining parts (star, skin, eyeball, iris, eyebrow) have no layer
				// requirement and keep their textures' default blending.
				ReplaceSpriteMaterial(s, spriteMaterialInitialColor[index], 0, ref spriteMaterial[index]);
			}
		}

		void ReplaceSpriteMaterial(XSprite sprite, Color color, int minLayerCount, ref XMaterial material)
		{
			lock (sprite.SyncRoot)
			{
				XAnimationMeshMeshSprite aSprite = sprite as XAnimationMeshMeshSprite;
				if (aSprite != null)
					lock (aSprite.Mesh.SyncRoot)
					{
						bool clonedMesh = false;
						int color32 = color.ToArgb();
						XMaterialMeshSubset subset;
						for (int i = 0, last = aSprite.Mesh.Subsets.Length; i < last; i++)
						{
							subset = aSprite.Mesh.Subsets[i];
							if (subset.Material.Layers.Count >= minLayerCount && subset.Material.DiffuseColor.ToArgb() == color32)
							{
								// One cloned material is shared by every matching subset across
								// the whole sprite tree (passed by ref), so a single SetColor
								// recolours all of them.
								if (material == null)
									material = subset.Material.Clone();
								// The mesh is cloned before its first subset is changed, and the
								// subset is re-fetched from the clone, so the shared source mesh
								// keeps its original materials for later matching.
								if (!clonedMesh)
								{
									aSprite.Mesh = aSprite.Mesh.Clone();
									subset = aSprite.Mesh.Subsets[i];
									clonedMesh = true;
								}
								subset.Material = material;
							}
						}
					}
				// Child sprites are walked recursively with the same material, so parts held in
				// sub-sprites are recoloured too.
				foreach (XSprite cs in sprite.Sprites)
					ReplaceSpriteMaterial(cs, color, minLayerCount, ref material);
			}
		}

		#endregion

		void InitSprite()
		{
			verySlow = false;

			SetCharacter(new BaltieMeshCharacter3D());

			InitAnimationHandlers();
		}

        /// <summary>
        /// Returns a value indicating whether the given sprite is a sprite encapsulated a <b>Baltie</b> object.
        /// </summary>
        /// <param name="sprite"> The sprite to check is it encapsulated a <b>Baltie</b> object. </param>
        /// <returns> True if the sprite is encapsulated a <b>Baltie</b> object; false otherwise. </returns>
        public static bool IsBaltieSprite(XSprite sprite)
        {
            if (sprite == null)
                return false;
            return GetBaltieFromSprite(sprite) != null;
        }

        /// <summary>
        /// Returns the <b>Baltie</b> object corresponding to the given sprite,
        /// or null reference (<b>Nothing</b> in Visual Basic) if the given sprite is not encapsulated a <b>Baltie</b> object.
        /// </summary>
        /// <param name="sprite"> The sprite to gets a <b>Baltie</b> object corresponding to it. </param>
        /// <returns>
        /// The <b>Baltie</b> object corresponding to given sprite,
        /// or null reference (<b>Nothing</b> in Visual Basic) if the given sprite is not encapsulated a <b>Baltie</b> object.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        public static Baltie GetBaltieFromSprite(XSprite sprite)
        {
            if (sprite == null)
                throw new ArgumentNullException("sprite");
            return (Baltie)sprite.Attributes[typeof(Baltie)];
        }

        XTimer Timer
		{
			get { return Sprite.Timer; }
		}

        #region Direction

		private double DefaultSpeedD
		{
			get
			{
				// Same mapping as the Speed setter, applied to DefaultSpeed (5). It yields about
				// 3.18 and stands in whenever the stored speed is 0.
				double speedFromZeroToOne = 1.0 * (DefaultSpeed - MinSpeed) / (MaxSpeed - MinSpeed);
				double logSpeed = speedFromZeroToOne * (MaxLogSpeed - MinLogSpeed) + MinLogSpeed;
				return Math.Pow(10, logSpeed);
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates the speed of Baltie.
		/// The value of the <b>Speed</b> property is an value from 0 to 10.
		/// </summary>
		[DefaultValue(DefaultSpeed)]
		[Category("Behavior")]
		public int Speed
		{
			get
			{
				lock (SyncRoot)
				{
					// Speed is stored on a log10 scale and mapped back here onto 0..9; for
					// example, speed 3.18 gives log 0.503, and (0.503 + 0.301) / 1.447 * 9 + 0 =
					// 5.0, so the result is 5. A stored speed of 0 gives Log10 = negative
					// infinity, which lands in the "< 0" branch and returns 0.
					double logSpeed = Math.Log10(speed);
					// Generic transform:
					// x = (xLog - xLogMin) / (xLogMax - xLogMin) * (xMax - xMin) + xMin
					double speedValue = (logSpeed - MinLogSpeed) / (MaxLogSpeed - MinLogSpeed) * (1.0 * (MaxSpeed - MinSpeed)) + MinSpeed;
					// Negative results clamp to 0; otherwise round half up, so 4.5 becomes 5. A
					// super-speed value of 10 maps back to exactly 10, above MaxSpeed.
					return speedValue < 0.0 ? 0 : (int)Math.Floor(speedValue + 0.5);
				}
			}

			set
			{
				lock (SyncRoot)
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					// Any value above MaxSpeed switches animation and sounds off through
					// IsAnimatingInternal and PlaySound. SuperSpeed (10) is the intended value for
					// this.
					IsSuperSpeedy = value > MaxSpeed;

					int tempValue = value;

					// Speed 0 keeps the timing of DefaultSpeed but sets verySlow, so each command
					// first waits for a key in WaitForKeyIfIsVerySlow.
					if (value < 1)
					{
						tempValue = DefaultSpeed;
						verySlow = true;
					}
					else
						verySlow = false;

					// Linear map of 0..9 onto log10(0.5)..log10(14). For example, 5 gives 5/9 *
					// 1.447 - 0.301 = 0.503, so speed is about 3.18. 9 gives 14, and 10
					// extrapolates to about 20.3.
					double logSpeed = tempValue / (1.0 * (MaxSpeed - MinSpeed)) * (MaxLogSpeed - MinLogSpeed) + MinLogSpeed;
					speed = Math.Pow(10, logSpeed); // speed = 10 ^ logspeed
				}
			}
		}

		public void SetSpeed(float speed)
		{
			// Infinity selects super speed. Any other value is truncated toward zero, so 3.7
			// becomes 3, and negative values below -1 still reach the range check in Speed and
			// throw.
			if (float.IsInfinity(speed))
				Speed = SuperSpeed;
			else
				Speed = (int)speed;
		}

		/// <summary> Gets a value indicating whether Baltie is set to go very slowly. </summary>
		/// <value> <b>true</b> if Baltie is very slowly; otherwise, <see cref="Speed"/> is used. </value>
		/// <remarks>
		/// At very slow speed actions of Baltie are separated by calling the <see cref="XViewportInputPanel.WaitForKey"/>
		/// method before executing each command.
		/// </remarks>
		public bool IsVerySlow { get { return verySlow; } }

		/// <summary>
		/// Gets or sets the value which indicates the speed of Baltie.
		/// </summary>
		/// <value>
		/// The value of the <b>SpeedD</b> property is an double value from 0.0 (very slow) to infinity (super-speedy).
		/// </value>
		[Browsable(false)]
		public double SpeedD
		{
			get { return speed; }
			set 
			{
				lock (SyncRoot)
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					// Zero means very slow, with animations at the default rate; see
					// AnimationSpeedInternal. Unlike the Speed setter, this leaves IsSuperSpeedy
					// untouched.
					if (value == 0)
						verySlow = true;
					else
						verySlow = false;
					speed = value;
				}
			}
		}

		/// <summary> 
		/// Gets or sets a value which indicates whether speed of reading head is super fast for Baltie object.
		/// </summary>
		/// <value>
		/// <b>true</b> if the speed of reading head is super fast; otherwise, <b>false</b>.
		/// </value>
		/// <remarks>
		/// The Baltie object doesn't animate if it is super speedy.
		/// </remarks>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool IsSuperSpeedy
		{
			get { return isSuperSpeedy; }
			set 
			{
				lock (SyncRoot)
				{
					if (isSuperSpeedy == value)
						return;
					isSuperSpeedy = value;
				}
			}
		}

		/// <summary>
		/// This method rotates the sprite to the new angle.
		/// </summary>
		/// <param name="sprite"> The sprite to rotate. </param>
		/// <param name="direction"> The new angle of Baltie to set in radians. </param>
		void __ThisSpriteSetOrientation(XSprite sprite, float direction)
		{
			if (sprite == null)
				throw new ArgumentNullException("sprite");

			// The sprite's yaw is the logical direction plus pi. Conjured sprites use the plain
			// direction instead; see Conjure.
			sprite.SetOrientation(0, XMath.NormalizeAngle(direction + XMath.Pi), 0);
		}

		void __SetDirection(float alfa)
		{
			direction = XMath.NormalizeAngle(alfa);
			__ThisSpriteSetOrientation(Sprite, direction);
		}

		void SetDirectionDelta(float delta)
		{
			// Turns of 5 degrees or less are ignored entirely, and direction is not updated.
			// Repeated tiny relative turns therefore never accumulate.
			if (Math.Abs(delta) > minDirectionDelta)
			{
				if (IsAnimatingInternal)
				{ // turn around own vertical axis
					animationTurnInfo.StartAngle = direction;
					if (delta < 0)
					{
						PlaySound(BaltieSound.TurnLeft);
						animationTurnInfo.AngleDelta = delta;
						// A left turn plays the walk quarter starting at 0.25 of the cycle, and a
						// right turn the quarter at 0.50, each lasting one quarter cycle while the
						// turn handler interpolates the yaw.
						PlayAnimation(character.AnimationWalk, character.AnimationWalkTime * 0.25, character.AnimationWalkTime * 0.25, animationTurnHandler, animationTurnInfo);
					}
					else
					{
						PlaySound(BaltieSound.TurnRight);
						animationTurnInfo.AngleDelta = delta;
						PlayAnimation(character.AnimationWalk, character.AnimationWalkTime * 0.50, character.AnimationWalkTime * 0.25, animationTurnHandler, animationTurnInfo);
					}
					// The final direction is set exactly after the interpolated animation, so
					// float error from the handler does not persist.
					__SetDirection(direction + delta);
					PlayAnimationEnd(); // returns to statical pose
				}
				else
				{ // turn around own vertical axis
					__SetDirection(direction + delta);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates Baltie direction.
		/// </summary>
		[DefaultValue(0)]
		[Category("Appearance")]
		public float Direction
		{
			get
			{
				// Degrees are rounded to 3 places and -180 is reported as 180, so the getter's
				// range is (-180, 180].
				float dgr = (float)Math.Round(XMath.RadianToDegree(direction), 3);
				if (dgr <= -180)
					dgr += 360;
				return dgr;
			}
			set
			{
				lock (SyncRoot)
				{
					value = XMath.DegreeToRadian(value);
					// An equal angle returns without a turn animation or sound. The delta is
					// normalized, so 350 to 10 degrees turns +20, not -340.
					if (XMath.Equals(direction, value))
						return;
					float delta = XMath.NormalizeAngle(value - direction);
					SetDirectionDelta(delta);
				}
			}
		}

		void GetFrontDelta(out int dx, out int dz)
        {
            Vector3 cubeSize = space.CubeSize;
            // The probe vector is twice the larger cube side, and each axis counts only if its
            // projection exceeds one cube side. At 45 degrees with cube size 1, both projections
            // are 1.41, so the move is diagonal (dx = dz = 1). At 0 degrees, only z counts.
            float angleStepLengthScaled2 = Math.Max(cubeSize.X, cubeSize.Z) * 2;
			Vector3 posUnit = XSpaceUtility.Vector3Rotate(XSpaceUtility.AxisZ * angleStepLengthScaled2, Quaternion.RotationAxis(XSpaceUtility.AxisY, direction));

			float dotX = Vector3.Dot(XSpaceUtility.AxisX, posUnit);
			float dotZ = Vector3.Dot(XSpaceUtility.AxisZ, posUnit);

			dx = dotX > cubeSize.X ? 1 : (dotX < -cubeSize.X ? -1 : 0);
			dz = dotZ > cubeSize.Z ? 1 : (dotZ < -cubeSize.Z ? -1 : 0);
		}

		void AnimationWalkHandler(XAnimationMeshSprite.AnimationHandlerInfo info)
		{
			AnimationWalkInfo walkInfo = (AnimationWalkInfo)info;
			if (walkInfo.Sprite == null)
				Sprite.Position = walkInfo.StartPos + walkInfo.PosDelta * (float)walkInfo.RelativeTime;
			else
				walkInfo.Sprite.Position = walkInfo.StartPos + walkInfo.PosDelta * (float)walkInfo.RelativeTime;
		}

		void AnimationTurnHandler(XAnimationMeshSprite.AnimationHandlerInfo info)
		{
			AnimationTurnInfo turnInfo = (AnimationTurnInfo)info;
			if (turnInfo.Sprite == null)
				__ThisSpriteSetOrientation(Sprite, turnInfo.StartAngle + turnInfo.AngleDelta * (float)turnInfo.RelativeTime);
			else
				__ThisSpriteSetOrientation(turnInfo.Sprite, turnInfo.StartAngle + turnInfo.AngleDelta * (float)turnInfo.RelativeTime);
		}

		void InitAnimationHandlers()
		{
			animationWalkHandler = new XAnimationMeshSprite.AnimationHandler(AnimationWalkHandler);
			animationTurnHandler = new XAnimationMeshSprite.AnimationHandler(AnimationTurnHandler);
		}

		void AdjustDirection(Vector3 direction)
		{
			// Atan2(x, z) makes +Z equal 0 degrees and +X equal 90 degrees. For example, (1, 0, 0)
			// gives 90. Setting Direction may play a turn animation and sound.
			float directionDegree = XMath.RadianToDegree((float)Math.Atan2(direction.X, direction.Z));
			Direction = directionDegree;
		}

		#endregion

		#region Actios

		#region Go

		/// <summary>
		/// Causes the Baltie to go ahead.
		/// </summary>
		public virtual void Go()
        {
            Go(1);
        }

		/// <summary>
		/// Causes the Baltie to go back.
		/// </summary>
		/// <param name="n">
		/// The number of steps when the Baltie will recedes.
		/// </param>
		/// <remarks>
		/// The Baltie moves along back direction.
		/// </remarks>
		public virtual void Recede([DefaultValue(1)] int n)
        {
            Go(-n);
        }

		/// <summary>
		/// Causes the Baltie to recede.
		/// </summary>
		public virtual void Recede()
        {
            Recede(1);
        }

		/// <summary> Causes the Baltie to go ahead or back. </summary>
		/// <remarks> A positive <paramref name="n"/> means a step forward, a negative one -- a step backwards. </remarks>
		/// <param name="n">
		/// The number of steps when the Baltie will goes (positive number), recedes (negative number),
		/// or does not moves (zero).
		/// </param>
		/// <seealso cref="Go()"/>
		/// <seealso cref="Recede()"/>
		public void Go([DefaultValue(1)] int n)
		{
			lock (SyncRoot)
			{
                if (space == null)
                    throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));

				WaitForKeyIfIsVerySlow();

				// The very-slow key wait happens before this check, so Go(0) still waits for a
				// key.
				if (n == 0)
					return;

				// For a negative n this is the cube behind, and the facing is set from the
				// reversed difference, so receding keeps the current heading.
				Vector3Int cubeXYZ = GetFrontPosition(n);
				Vector3 this_position = Sprite.Position;
                Vector3 front_position = space.GetCubePoint(cubeXYZ, XRelativePoint.YMinCenter);

				if (IsAnimatingInternal)
				{
					Vector3 dif = front_position - this_position;
					if (n > 0)
						AdjustDirection(dif);
					else
						AdjustDirection(-dif);
					float d = dif.Length();

					// The walk is split into strides of AnimationWalkStepLength, with at least two
					// strides and always an even number, so the first, paired middle, and last
					// strides below use all of them. For example, a distance of 2.0 with step 0.5
					// gives 4 strides: first, one loop pass of two, last. A distance of 0.7 gives
					// 1, which is raised to 2: first and last only.
					int nSteps = (int)(d / character.AnimationWalkStepLength);
					if (nSteps < 2)
						nSteps = 2;
					if ((nSteps & 1) != 0)
						nSteps++;

					// Each stride plays one quarter of the walk cycle. The first and last quarters
					// start and end the gait, and quarters 1 and 2 repeat in the middle.
					double tStepW = character.AnimationWalkTime / 4;
					Vector3 step = dif * (1.0f / nSteps);

					#region Step Sequence

					// Backward walking plays the same quarters in reverse order with negative
					// durations, which run the clip backwards from position 4, 3, 2, 1 quarters.
					GoAnimRelTime[] animTime = n > 0 ? goAnimTimeFwd : goAnimTimeBwd;

					animationWalkInfo.PosDelta = step;

					// 1 <--
					animationWalkInfo.StartPos = this_position;
					PlayAnimation(character.AnimationWalk, animTime[0].From * tStepW, animTime[0].Duration * tStepW, animationWalkHandler, animationWalkInfo);
					this_position += step;
					nSteps--;
					// 2 -->
					PlaySound(BaltieSound.Step);

					double beginW, durW, beginB, durB;

					beginW = animTime[1].From * tStepW;
					durW = animTime[1].Duration * tStepW;
					beginB = animTime[2].From * tStepW;
					durB = animTime[2].Duration * tStepW;

					// Two strides are consumed per pass, and the loop stops at 1 remaining, which
					// is the final stride. This works only because nSteps was made even.
					while (nSteps > 2)
					{
						// 3 <--
						animationWalkInfo.StartPos = this_position;
						PlayAnimation(character.AnimationWalk, beginW, durW, animationWalkHandler, animationWalkInfo);
						this_position += step;
						nSteps--;
						// 4 -->
						PlaySound(BaltieSound.Step);

						// 5 <--
						animationWalkInfo.StartPos = this_position;
						PlayAnimation(character.AnimationWalk, beginB, durB, animationWalkHandler, animationWalkInfo);
						this_position += step;
						nSteps--;
						// 6 -->
						PlaySound(BaltieSound.Step);
					}

					// 7 <--
					animationWalkInfo.StartPos = this_position;
					PlayAnimation(character.AnimationWalk, animTime[3].From * tStepW, animTime[3].Duration * tStepW, animationWalkHandler, animationWalkInfo);
					// 8 -->
					baltieCubePosition = cubeXYZ;
					Sprite.Position = front_position;
					PlayAnimationEnd();
					PlaySound(BaltieSound.Step);

					#endregion
				}
				else
				{ // super speed
					baltieCubePosition = cubeXYZ;
					Sprite.Position = front_position;
				}
			}
		}

		#endregion
		#region TurnTo

		/// <summary>
		/// Causes the Baltie to turn to new direction.
		/// </summary>
		/// <param name="direction"> 
		/// The new direction of the Baltie. The direction must be in degrees.
		/// </param>
		/// <remarks>
		/// Default direction of the Baltie is zero degree (Baltie looks forward).
		/// </remarks>
        public void TurnToDirection(float direction)
		{
			WaitForKeyIfIsVerySlow();
			Direction = direction;
		}
		
		/// <summary>
		/// Causes the Baltie to turn.
		/// </summary>
		/// <param name="relative">
		/// The relative direction of the Baltie, in degrees relative to current direction.
		/// </param>
        public void Turn(float relative)
        {
            // The relative angle is added to the rounded Direction getter value, so the result is
            // normalized before the turn.
            lock (SyncRoot)
                TurnToDirection(Direction + relative);
        }

		/// <summary>
		/// Causes the Baltie to turn 90 degrees left.
		/// </summary>
        public void TurnLeft()
        {
            Turn(-90);
        }

		/// <summary>
		/// Causes the Baltie to turn left.
		/// </summary>
		/// <param name="n">
		/// The number of turns (90 degrees each) of the Baltie.
		/// </param>
        public void TurnLeft([DefaultValue(1)] int n)
		{
			if (n == 0)
				return;
			if (n < 0)
			{
				// A negative count turns the other way the same number of times; each 90-degree
				// turn is a separate animated step.
				for (int i = 0; i < -n; i++)
					TurnRight();
				return;
			}
			for (int i = 0; i < n; i++)
				TurnLeft();
		}
		
		/// <summary>
		/// Causes the Baltie to turn to 90 degrees right.
		/// </summary>
        public void TurnRight()
        {
            Turn(90);
        }
        
        /// <summary>
        /// Causes the Baltie to turn right.
        /// </summary>
        /// <param name="n">
        /// The number of turns (90 degrees each) of the Baltie.
        /// </param>
        public void TurnRight([DefaultValue(1)] int n)
		{
			if (n == 0)
				return;
			if (n < 0)
			{
				for (int i = 0; i < -n; i++)
					TurnLeft();
				return;
			}
			for (int i = 0; i < n; i++)
				TurnRight();
		}

		/// <summary>
		/// Causes the Baltie to turn back (180 degrees).
		/// </summary>
        public void TurnBack()
        {
            Turn(180);
        }
        
        /// <summary>
        /// Causes the Baltie to turn back.
        /// </summary>
        /// <param name="n">
        /// The number of 180 degree turns of the Baltie.
        /// </param>
        public void TurnBack([DefaultValue(1)] int n)
        {
            // The angle is not reduced, but Direction normalizes the delta, so an even n yields no
            // turn and an odd n yields one 180-degree turn.
            Turn(180 * n);
        }

		#endregion

		/// <summary> Causes the Baltie to go up. </summary>
		/// <param name="n"> The number of cubes when the Baltie goes up. </param>
		public void GoUp([DefaultValue(1)] int n)
		{
			GoUp(n, 0);
		}

		/// <summary> Causes the Baltie to go up. </summary>
		/// <param name="n">
		/// The number of cubes when the Baltie goes (positive number), or descends (negative number).
		/// </param>
		/// <param name="forward"> The length of pieces of path passed when the Baltie goes up. </param>
		public void GoUp([DefaultValue(1)] int n, [DefaultValue(0)] int forward)
		{
			lock (SyncRoot)
			{
	            if (space == null)
	                throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));

				// Unlike Go, n == 0 returns before the very-slow key wait.
				if (n == 0)
					return;

				WaitForKeyIfIsVerySlow();

				Vector3Int cubeXYZ = new Vector3Int(baltieCubePosition.X, baltieCubePosition.Y + n, baltieCubePosition.Z);

				// The forward offset is truncated per axis after scaling, so only axis-aligned
				// facings move whole cubes. A 45-degree facing with forward 1 gives 0.707, which
				// truncates to 0 and means no horizontal move.
				Vector3 frontDir = FrontDirection;
				frontDir.Normalize();
				frontDir *= forward;
				cubeXYZ.X += (int)frontDir.X;
				cubeXYZ.Y += (int)frontDir.Y;
				cubeXYZ.Z += (int)frontDir.Z;

				Vector3 this_position = Sprite.Position;
                Vector3 cube_position = space.GetCubePoint(cubeXYZ, XRelativePoint.YMinCenter);

				if (IsAnimatingInternal)
				{
					Vector3 dif = cube_position - this_position;
					int animation;
					double animationTime;
					if (n > 0)
					{
						animation = character.AnimationFlyUp;
						animationTime = character.AnimationFlyUpTime;
					}
					else
					{
						animation = character.AnimationFlyDown;
						animationTime = character.AnimationFlyDownTime;
					}

					// Two half-segments per cube. The first and last play the halves of the fly
					// clip, and everything between moves linearly with no clip (index -1). For
					// example, n = 3 gives 6: 1 clip half, 4 linear, 1 clip half. n = 1 gives 2,
					// and the middle is skipped.
					int nSteps = Math.Abs(n) * 2;

					double dur = animationTime / 2;

					Vector3 step = dif * (1.0f / nSteps);

					// Sound order is reversed between going up and going down, so each trip opens
					// with one sound and closes with the other.
					PlaySound(n > 0 ? BaltieSound.Show : BaltieSound.Hide);
					animationWalkInfo.StartPos = this_position;
					animationWalkInfo.PosDelta = step;
					PlayAnimation(animation, 0, dur, animationWalkHandler, animationWalkInfo);
					this_position = this_position + step;
					nSteps--;

					if (nSteps > 1)
					{
						int count = nSteps - 1;
						animationWalkInfo.StartPos = this_position;
						animationWalkInfo.PosDelta = step * count;
						PlayAnimation(-1, 0, dur * count, animationWalkHandler, animationWalkInfo);
						this_position = animationWalkInfo.PosDelta + this_position;
						nSteps -= count;
					}

					PlaySound(n > 0 ? BaltieSound.Hide : BaltieSound.Show);
					animationWalkInfo.StartPos = this_position;
					animationWalkInfo.PosDelta = step;
					PlayAnimation(animation, dur, dur, animationWalkHandler, animationWalkInfo);
					this_position = step + this_position;
					nSteps--;

					baltieCubePosition = cubeXYZ;
					Sprite.Position = cube_position;
					PlayAnimationEnd();
				}
				else
				{ // Super speedy
					baltieCubePosition = cubeXYZ;
					Sprite.Position = cube_position;
				}
			}
		}

		/// <summary> Causes the Baltie to go ahead and up. </summary>
		public void GoUp()
		{
			GoUp(1);
		}

		/// <summary> Causes the Baltie to descend. </summary>
		/// <param name="n"> The number of cubes by which Baltie descends. </param>
		public void GoDown([DefaultValue(1)] int n)
		{
			GoUp(-n);
		}

		/// <summary> Causes the Baltie to descend and go forward. </summary>
		/// <param name="n"> The number of cubes by which Baltie descends. </param>
		/// <param name="forward"> The length of pieces of path passed when the Baltie descends. </param>
		public void GoDown([DefaultValue(1)] int n, [DefaultValue(1)] int forward)
		{
			GoUp(-n, forward);
		}

		/// <summary> Causes the Baltie to descend and go forward. </summary>
		public void GoDown()
		{
			GoDown(1);
		}

		#endregion

		#region ConjuredOject

		/// <summary>
		/// Gets or sets a value that indicates whether a cloudlet shows visuals when conjuring runs.
		/// </summary>
		/// <value> A value that indicates whether a cloudlet shows visuals when conjuring runs. </value>
		[DefaultValue(true)]
		[Category("Appearance")]
		public bool UsingCloudlet
		{
			get { return usingConjuringMaterialAnimation; }
			set { lock (SyncRoot) usingConjuringMaterialAnimation = value; }
		}

		XSprite lastConjuredObject;

		XModelConfig lastConjuredObjectConfig = XModelConfig.Empty;

		/// <summary>
		/// This property returns sprite created by latest conjuring.
		/// </summary>
		[Browsable(false)]
		public XSprite LastConjuredObject
		{
			get { return lastConjuredObject; }
		}

		/// <summary>
		/// Returns a new instance of the sprite created by latest conjuring.
		/// </summary>
		/// <remarks>
		/// The method tries to found a model by searching for the model used to create
		/// <see cref="LastConjuredObject"/> sprite. On success, the sprite is created
		/// using <see cref="XModel.CreateSprite()"/>; otherwise, the sprite
		/// is created using <see cref="XSprite.Clone()"/> method of <b>XSprite</b> class.
		/// </remarks>
		public virtual XSprite CreateLastConjuredObject(string name)
		{
			XSprite sprite = null;
			if (lastConjuredObject != null)
			{
				// A copy from the model is preferred so it gets a fresh sprite. Clone is the
				// fallback for sprites with no model.
				XModel model = XModel.GetSpriteModel(lastConjuredObject);
				if (model != null)
					sprite = model.CreateSprite();
				else
					sprite = lastConjuredObject.Clone();
				// A null name keeps the name produced by the model or the clone.
				if (name != null)
					sprite.Name = name;
			}
			return sprite;
		}
		
		/// <summary>
		/// Returns a new instance of the sprite created by latest conjuring.
		/// </summary>
		/// <remarks>
		/// The method tries to found a model by searching for the model used to create
		/// <see cref="LastConjuredObject"/> sprite. On success, the sprite is created
		/// using <see cref="XModel.CreateSprite()"/>; otherwise, the sprite
		/// is created using <see cref="XSprite.Clone()"/> method of <b>XSprite</b> class.
		/// </remarks>
		public XSprite CreateLastConjuredObject()
		{
			return CreateLastConjuredObject(null);
		}

		#endregion

		#region Name

		/// <summary>
		/// Gets or sets the name of the Baltie which is shown in the caption of <see cref="XViewport"/> forms.
		/// </summary>
		/// <value> The name of the Baltie which is shown in the caption of <see cref="XViewport"/> forms. </value>
		[Category("Appearance")]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Releases the unmanaged resources used by the Baltie and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"> true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
        {
			try
			{
				base.Dispose(disposing);
			}
			finally
			{
				// Disposal in the finally block runs even if the base Dispose throws. The audio
				// child is disposed before its parent sprite.
				if (disposing)
				{
					if (soundSprite != null)
					{
						soundSprite.Dispose();
						soundSprite = null;
					}

					if (thisSprite != null)
					{
						thisSprite.Dispose();
						thisSprite = null;
					}

					if (cubeDecorator != null)
					{
						cubeDecorator.Dispose();
						cubeDecorator = null;
					}
				}
			}
        }

		#endregion

		#region Conjuring, Reconjuring


		/// <summary> The default conjuring configuration. </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static readonly XModelConfig ConjureDefaultConfig = XModelConfig.Empty;

		XModelConfig GetConjureConfig(XModel model)
		{
			// A lookup that finds no config returns one with a null Name, which selects
			// ConjureDefaultConfig.
			XModelConfig config = model.Configs[ConjureConfigName];
			// if base config isn't specified, use default config.
			if (config.Name == null)
				return ConjureDefaultConfig;
			return config;
		}

		void InterpretConfigLocalTransform(XModelConfig config, XSprite sprite, out Vector3 offsetPos)
		{
			// Angles are converted to radians in place before Rotate uses them.
			config.ConvertToDefaultUnits(); // rad, deg -> rad, rad

		    Vector3 localScale;
			Vector3 pos;
			Vector3 desiredSize;
			Vector3 modelSize;
			switch (config.ScaleUnit)
			{
				case XModelConfig.VectorUnit.ModelRelative:
					// ModelRelative multiplies the model's own size directly.
					localScale = config.Scale;
					break;
				case XModelConfig.VectorUnit.Relative1:
					// Relative1 scales to cube units. For example, cube 1.0, model 2.0 and scale 1
					// give 0.5, so the model fills one cube.
					desiredSize = space.CubeSize;
					modelSize = sprite.BoundingVolume.Size;
					localScale.X = desiredSize.X / modelSize.X * config.Scale.X;
					localScale.Y = desiredSize.Y / modelSize.Y * config.Scale.Y;
					localScale.Z = desiredSize.Z / modelSize.Z * config.Scale.Z;
					break;
				case XModelConfig.VectorUnit.Meter:
					modelSize = sprite.BoundingVolume.Size;
					// Meter scales to an absolute size. For example, a target of 3 m on a 1.5 m
					// model gives 2.
					localScale.X = config.Scale.X / modelSize.X;
					localScale.Y = config.Scale.Y / modelSize.Y;
					localScale.Z = config.Scale.Z / modelSize.Z;
					break;
				default:
					throw new NotSupportedException();
			}
			// Scaling is applied before rotation, and the position is computed from the bounding
			// size after both, so ModelRelative offsets use the transformed size.
			sprite.Rescale(localScale);

			sprite.Rotate(config.Rotation.X, config.Rotation.Y, config.Rotation.Z);

			switch (config.PositionUnit)
			{
				case XModelConfig.VectorUnit.ModelRelative:
					pos = config.Position;
					modelSize = sprite.BoundingVolume.Size;
					pos.X = pos.X * modelSize.X;
					pos.Y = pos.Y * modelSize.Y;
					pos.Z = pos.Z * modelSize.Z;
					break;
				case XModelConfig.VectorUnit.Relative1:
					pos = config.Position;
					desiredSize = space.CubeSize;
					// Relative1 positions are in cube sizes; for example, 0.5 on a 2 m cube is a 1
					// m offset.
					pos.X = pos.X * desiredSize.X;
					pos.Y = pos.Y * desiredSize.Y;
					pos.Z = pos.Z * desiredSize.Z;
					break;
				case XModelConfig.VectorUnit.Meter:
					pos = config.Position;
					break;
				default:
					throw new NotSupportedException();
			}
			offsetPos = pos;
		}

        /// <summary>
        /// Gets the model identified by given model name.
        /// </summary>
        /// <param name="modelName"> The name of the model to find. </param>
        /// <returns> The model identified by given model name. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="modelName"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        public static XModel GetModel(string modelName)
        {
            if (modelName == null)
                throw new ArgumentNullException("modelName");

            XModel model = XModel.Get(modelName, true);
            // A missing model shows an error dialog but is still returned, so conjuring continues
            // with the empty model.
            if (model is XEmptyModel)
                new XRtlExceptionDialog().ShowDialog(new XModelNotFoundException(modelName), false);
            return model;
        }

		/// <summary>
		/// Removes (unconjures) the last conjured sprite from the cube in the given position.
		/// </summary>
		/// <remarks>
		/// <para>
		/// When removed, the sprite is destroyed and can't be used anymore.
		/// </para>
		/// <para>
		/// Note that normally only sprites conjured by Baltie can be unconjured.
		/// </para>
		/// </remarks>
		/// <param name="cubeX"> Zero-based index of cube on X axis. </param>
		/// <param name="cubeY"> Zero-based index of cube on Y axis. </param>
		/// <param name="cubeZ"> Zero-based index of cube on Z axis. </param>
		/// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/>
		/// is negative, or is greater then or equal to max count of cubes.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[DefaultMethod]
		public void UnconjureLastObjectFromCube(int cubeX, int cubeY, int cubeZ)
		{
			UnconjureLastObjectFromCube(Space.Cubes[new Vector3Int(cubeX, cubeY, cubeZ)]);
		}

		/// <summary>
		/// Removes (unconjures) the last conjured sprite from the given cube.
		/// </summary>
		/// <remarks>
		/// <para>
		/// When removed, the sprite is destroyed and can't be used anymore.
		/// </para>
		/// <para>
		/// Note that normally only sprites conjured by Baltie can be unconjured.
		/// </para>
		/// </remarks>
		/// <param name="cubeXYZ"> Zero-based index of cube from corresponding <see cref="BaltieSpace"/>. </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the Baltie space.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void UnconjureLastObjectFromCube(Vector3Int cubeXYZ)
		{
			UnconjureLastObjectFromCube(Space.Cubes[cubeXYZ]);
		}

		/// <summary>
		/// Removes (unconjures) the last conjured sprite from the given cube.
		/// </summary>
		/// <remarks>
		/// <para>
		/// When removed, the sprite is destroyed and can't be used anymore.
		/// </para>
		/// <para>
		/// Note that normally only sprites conjured by Baltie can be unconjured.
		/// </para>
		/// </remarks>
		/// <param name="cube"> 
		/// Baltie space cube to unconjure last conjured sprite.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="cube"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the Baltie space.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual void UnconjureLastObjectFromCube(BaltieSpaceCube cube)
        {
			lock (SyncRoot)
			{
				if (cube == null)
					throw new ArgumentNullException("cube");
				if (space == null)
					throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));
				if (cube.Space != space)
					throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.CubeNotInSpace"));

				// Conjure, unconjure and reconjure split the conjure clip into two halves around
				// the scene change.
				double dur = character.AnimationConjureTime / 2;

				WaitForKeyIfIsVerySlow();

				PlayAnimation(character.AnimationConjure, 0, dur, null, null);
				PlaySound(BaltieSound.Conjure);

				// Removes only the most recent conjured sprite. An empty list still plays the full
				// animation and sound.
				if (cube != null && cube.ConjuredSprites.Count > 0)
					cube.ConjuredSprites[cube.ConjuredSprites.Count - 1].Remove();

				PlayAnimation(character.AnimationConjure, dur, dur, null, null);
			}
		}

		/// <summary>
		/// Removes (unconjures) the last conjured sprite from the cube in front of the Baltie.
		/// </summary>
		/// <remarks>
		/// <para>
		/// When removed, the sprite is destroyed and can't be used anymore.
		/// </para>
		/// <para>
		/// Note that normally only sprites conjured by Baltie can be unconjured.
		/// </para>
		/// </remarks>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public void UnconjureLastObjectFromFrontCube()
		{
			UnconjureLastObjectFromCube(FrontCube);
		}

		/// <summary>
		/// Removes (unconjures) all sprites which are added to the cube in front of the Baltie by Baltie.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public void Unconjure()
		{
			Unconjure(FrontCube);
		}

		/// <summary>
		/// This is an obsolete method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use MELMEREN.Baltie.Baltie.Unconjure() method.")]
		public void UnconjureFrontCube()
		{
			Unconjure();
		}

		/// <summary>
		/// Removes (unconjures) specified sprites which are added to the cube in front of the Baltie by Baltie.
		/// </summary>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to remove sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to remove all sprites from the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// Default value is <b>true</b>.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public void Unconjure([DefaultValue(true)] bool conjuredOnly)
		{
			Unconjure(FrontCube, conjuredOnly);
		}

		/// <summary>
		/// Removes (unconjures) all sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="cubeX"> Zero-based index of cube on X axis. </param>
		/// <param name="cubeY"> Zero-based index of cube on Y axis. </param>
		/// <param name="cubeZ"> Zero-based index of cube on Z axis. </param>
		/// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/>
		/// is negative, or is greater then or equal to max count of cubes.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[DefaultMethod]
		public virtual void Unconjure(int cubeX, int cubeY, int cubeZ)
		{
			Unconjure(new Vector3Int(cubeX, cubeY, cubeZ));
		}

		/// <summary>
		/// Removes (unconjures) specified sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="cubeX"> Zero-based index of cube on X axis. </param>
		/// <param name="cubeY"> Zero-based index of cube on Y axis. </param>
		/// <param name="cubeZ"> Zero-based index of cube on Z axis. </param>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to remove sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to remove all sprites from the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// Default value is <b>true</b>.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/>
		/// is negative, or is greater then or equal to max count of cubes.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public virtual void Unconjure(int cubeX, int cubeY, int cubeZ, [DefaultValue(true)] bool conjuredOnly)
		{
			Unconjure(new Vector3Int(cubeX, cubeY, cubeZ), conjuredOnly);
		}

		/// <summary>
		/// Removes (unconjures) all sprites which are added to the cube in the given position by Baltie.
		/// </summary>
		/// <param name="cubeXYZ"> Zero-based index of the cube. </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Unconjure(Vector3Int cubeXYZ)
		{
			Unconjure(cubeXYZ, true);
		}

		/// <summary>
		/// Removes (unconjures) specified sprites which are added to the cube in the given position by Baltie.
		/// </summary>
		/// <param name="cubeXYZ"> Zero-based index of the cube. </param>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to remove sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to remove all sprites from the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// Default value is <b>true</b>.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual void Unconjure(Vector3Int cubeXYZ, [DefaultValue(true)] bool conjuredOnly)
		{
			lock (SyncRoot)
			{
	            if (space == null)
	                throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));
				Unconjure(Space.Cubes[cubeXYZ], conjuredOnly);
			}
		}

		/// <summary>
		/// Removes (unconjures) all sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="cube"> Baltie space cube to unconjure last conjured sprite. </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="cube"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Unconjure(BaltieSpaceCube cube)
		{
			Unconjure(cube, true);
		}

		/// <summary>
		/// Removes (unconjures) specified sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="cube"> Baltie space cube to unconjure last conjured sprite. </param>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to remove sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to remove all sprites from the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// Default value is <b>true</b>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="cube"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual void Unconjure(BaltieSpaceCube cube, [DefaultValue(true)] bool conjuredOnly)
        {
			lock (SyncRoot)
			{
				if (cube == null)
					throw new ArgumentNullException("cube");
				if (space == null)
					throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));
				if (cube.Space != space)
					throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.CubeNotInSpace"));

				double dur = character.AnimationConjureTime / 2;

				PlayAnimation(character.AnimationConjure, 0, dur, null, null);
				PlaySound(BaltieSound.Conjure);

				if (cube != null)
					cube.Clear(conjuredOnly);

				PlayAnimation(character.AnimationConjure, dur, dur, null, null);
			}
		}

		/// <summary>
		/// Removes (unconjures) specified model sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="modelName">
        /// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <param name="cubeX"> Zero-based index of cube on X axis. </param>
		/// <param name="cubeY"> Zero-based index of cube on Y axis. </param>
		/// <param name="cubeZ"> Zero-based index of cube on Z axis. </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/>
		/// is negative, or is greater then or equal to max count of cubes.
		/// </exception>
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName,
			int cubeX, int cubeY, int cubeZ)
		{
			Unconjure(modelName, Space.Cubes[new Vector3Int(cubeX, cubeY, cubeZ)]);
		}

		/// <summary>
		/// Removes (unconjures) specified model sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="modelName">
		/// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <param name="cubeX"> Zero-based index of cube on X axis. </param>
		/// <param name="cubeY"> Zero-based index of cube on Y axis. </param>
		/// <param name="cubeZ"> Zero-based index of cube on Z axis. </param>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to remove sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to remove all sprites from the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// Default value is <b>true</b>.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/>
		/// is negative, or is greater then or equal to max count of cubes.
		/// </exception>
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName,
			int cubeX, int cubeY, int cubeZ,
			[DefaultValue(true)] bool conjuredOnly)
		{
			Unconjure(modelName, Space.Cubes[new Vector3Int(cubeX, cubeY, cubeZ)], conjuredOnly);
		}
		
		/// <summary>
		/// Removes (unconjures) specified model sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="modelName"> 
		/// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <param name="cubeXYZ"> Zero-based index of the cube. </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName, Vector3Int cubeXYZ)
		{
			Unconjure(modelName, Space.Cubes[cubeXYZ]);
		}

		/// <summary>
		/// Removes (unconjures) specified model sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="modelName">
		/// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <param name="cubeXYZ"> Zero-based index of the cube. </param>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to remove sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to remove all sprites from the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// Default value is <b>true</b>.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName, Vector3Int cubeXYZ, [DefaultValue(true)] bool conjuredOnly)
		{
			Unconjure(modelName, Space.Cubes[cubeXYZ], conjuredOnly);
		}

		/// <summary>
		/// Removes (unconjures) specified model sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="modelName">
		/// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <param name="cube"> Baltie space cube to unconjure a conjured sprite. </param>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to search sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to search all sprites of the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="cube"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName, BaltieSpaceCube cube, [DefaultValue(true)] bool conjuredOnly)
		{
			if (cube == null)
				throw new ArgumentNullException("cube");
			XSprite sprite = null;
			if (conjuredOnly)
				sprite = cube.ConjuredSprites.LastFindModelSprite(modelName);
			else
				sprite = cube.Sprites.LastFindModelSprite(modelName);
			if (sprite != null)
				Unconjure(sprite);
		}

		/// <summary>
		/// Removes (unconjures) specified model sprites which are added to the cube by Baltie.
		/// </summary>
		/// <param name="modelName">
		/// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <param name="cube"> Baltie space cube to unconjure a conjured sprite. </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="cube"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName, BaltieSpaceCube cube)
		{
			Unconjure(modelName, cube, true);
		}

		/// <summary> Removes (unconjures) specified model sprites which are added to the cube in front of the Baltie by Baltie. </summary>
		/// <param name="modelName"> 
		/// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <param name="conjuredOnly">
		/// :<b>true</b> to remove sprites of <see cref="BaltieSpaceCube.ConjuredSprites"/> collection only;
		/// <b>false</b> to remove all sprites from the <see cref="BaltieSpaceCube.Sprites"/> collection.
		/// Default value is <b>true</b>.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName, [DefaultValue(true)] bool conjuredOnly)
		{
			Unconjure(modelName, FrontCubeXYZ, conjuredOnly);
		}

		/// <summary> Removes (unconjures) specified model sprites which are added to the cube in front of the Baltie by Baltie. </summary>
		/// <param name="modelName"> 
		/// The name of the model associated with the conjured sprite to be unconjured.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public void Unconjure([LiteralTypeAttribute("Model")] string modelName)
        {
            Unconjure(modelName, FrontCubeXYZ);
        }

		/// <summary> Removes (unconjures) specified sprite. </summary>
		/// <param name="sprite">
		/// The sprite to unconjure.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public virtual void Unconjure(XSprite sprite)
		{
			lock (SyncRoot)
			{
				if (sprite == null)
					throw new ArgumentNullException("sprite");
				if (space == null)
					throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));

				WaitForKeyIfIsVerySlow();
                BaltieSpaceCube cube = BaltieSpaceCube.GetCube(sprite);
                // Only sprites placed in a cube of this Baltie's own space can be unconjured.
                if (cube == null || cube.Space != space)
					throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.SpriteNotInSpace"));

				double dur = character.AnimationConjureTime / 2;

				PlayAnimation(character.AnimationConjure, 0, dur, null, null);
				PlaySound(BaltieSound.Conjure);

				sprite.Remove();

				PlayAnimation(character.AnimationConjure, dur, dur, null, null);
			}
		}

        /// <summary>
        /// Conjures the specified sprite into the specified position, transforms the sprite using given configuration,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <param name="config"> A configuration used to transform conjured sprite. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual XSprite Conjure(XSprite sprite, Vector3Int cubeXYZ, XModelConfig config, bool clear)
        {
        	if (sprite == null)
        	{
        		// With exceptions disabled, a null sprite returns null and skips the animation and
        		// key wait.
        		if (XExceptionManager.RaiseException)
        			throw new ArgumentNullException("sprite");
        		return null;
        	}
        	lock (SyncRoot)
			{
				if (space == null)
					throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));

				WaitForKeyIfIsVerySlow();

				double dur = character.AnimationConjureTime / 2;
				
				PlayAnimation(character.AnimationConjure, 0, dur, null, null);
				PlaySound(BaltieSound.Conjure);
                
				// The sprite is detached from any current parent before being transformed and
				// placed.
				sprite.Remove();
				Vector3 relPos;
				lock (sprite.SyncRoot)
				{
					// The animation is updated first so the bounding volume used for scaling
					// matches the current pose.
					if (sprite is XAnimationMeshSprite)
						((XAnimationMeshSprite)sprite).UpdateAnimation();
					// The conjured sprite faces the Baltie's logical direction, while Baltie's own
					// sprite adds pi. PlaceSprite also receives the negated angle.
					sprite.SetOrientation(0, direction, 0);

					InterpretConfigLocalTransform(config, sprite, out relPos);
				}
				float angleY = -direction;
				space.PlaceSprite(sprite, cubeXYZ, config.AlignPoint, relPos, angleY, clear);

				PlayAnimation(character.AnimationConjure, dur, dur, null, null);

                // The last object and its config are stored only after successful placement, for
                // later use by ConjureLast and CreateLastConjuredObject.
                lastConjuredObject = sprite;
                lastConjuredObjectConfig = config;
				// Registering marks the sprite as conjured, so the Unconjure overloads with
				// conjuredOnly set to true can find it.
				BaltieSpaceCube.GetCube(sprite).RegisterAsConjured(sprite);
				return sprite;
			}
		}

		/// <summary>
		/// Blocks on the first input panel found on the default screen. If there is none, very slow
		/// mode does not pause.
		/// </summary>
		private void WaitForKeyIfIsVerySlow()
		{
			if (IsVerySlow && XSpace.XSpace.DefaultScreen.controls != null)
				foreach (Object a in XSpace.XSpace.DefaultScreen.controls)
					if (a is XViewportInputPanel)
					{
						XViewportInputPanel panel = a as XViewportInputPanel;
						panel.WaitForKey();
						break;
					}
		}

        /// <summary>
        /// Conjures the specified sprite into the cube at the position in front of the Baltie,
        /// transforms the sprite using given configuration,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
        /// <param name="relPos"> 
        /// The number of times to use only full space lengths when conjuring in front of the Baltie.
        /// </param>
		/// <param name="config"> A configuration used to transform conjured sprite. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual XSprite Conjure(XSprite sprite, [DefaultValue(DefaultConjureRelPos)] int relPos, XModelConfig config, bool clear)
        {
            XSprite result;
            lock (SyncRoot)
            {
                // Before conjuring in front, the facing is snapped to the grid direction actually
                // used, so the conjured object and the Baltie agree.
                AdjustDirection(FrontDirection);
                result = Conjure(sprite, GetFrontPosition(relPos), config, clear);
            }
            return result;
        }

        /// <summary>
        /// Conjures the specified sprite into the specified position and optionally removes all conjured sprites
        /// in the cube at the position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XSprite sprite, Vector3Int cubeXYZ, bool clear)
        {
            return Conjure(sprite, cubeXYZ, Baltie.ConjureDefaultConfig, clear);
        }

        /// <summary>
        /// Conjures the specified sprite into the specified position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XSprite sprite, Vector3Int cubeXYZ)
        {
            return Conjure(sprite, cubeXYZ, false);
        }

        /// <summary>
        /// Conjures the specified sprite into the specified position, and optionally removes
        /// all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
        /// <param name="cubeX"> Zero-based index of X axis of target cube. </param>
		/// <param name="cubeY"> Zero-based index of Y axis of target cube. </param>
		/// <param name="cubeZ"> Zero-based index of Z axis of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/>
        /// is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XSprite sprite, int cubeX, int cubeY, int cubeZ, bool clear)
        {
            return Conjure(sprite, new Vector3Int(cubeX, cubeY, cubeZ), Baltie.ConjureDefaultConfig, clear);
        }

        /// <summary>
        /// Conjures the specified sprite into the specified position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
        /// <param name="cubeX"> Zero-based index of X axis of target cube. </param>
        /// <param name="cubeY"> Zero-based index of Y axis of target cube. </param>
        /// <param name="cubeZ"> Zero-based index of Z axis of target cube. </param>
        /// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/>
        /// is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XSprite sprite, int cubeX, int cubeY, int cubeZ)
        {
            return Conjure(sprite, new Vector3Int(cubeX, cubeY, cubeZ), false);
        }

        /// <summary>
        /// Conjures the specified sprite into the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
        /// <param name="relPos"> 
        /// The number of times to use only full space lengths when conjuring in front of the Baltie.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XSprite sprite, [DefaultValue(DefaultConjureRelPos)] int relPos, bool clear)
        {
            return Conjure(sprite, relPos, Baltie.ConjureDefaultConfig, clear);
        }

        /// <summary>
        /// Conjures the specified sprite in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at conjured sprite position.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XSprite sprite, bool clear)
        {
            return Conjure(sprite, 1, clear);
        }

        /// <summary>
        /// Conjures the specified sprite in front of the Baltie.
        /// </summary>
        /// <param name="sprite"> The sprite to conjure. </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XSprite sprite)
        {
            return Conjure(sprite, false);
        }

        /// <summary>
        /// Conjures the model into the specified position, and optionally removes
        /// all conjured sprites in the cube at the position.
        /// </summary>
        /// <returns> The conjured sprite. </returns>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual XSprite Conjure(XModel model, string spriteName, Vector3Int cubeXYZ, bool clear)
        {
        	if (model == null)
        	{
        		if (XExceptionManager.RaiseException)
        			throw new ArgumentNullException("model");
        		return null;
        	}
        	// The model's own conjure config is used, falling back to the default.
        	return Conjure(model.CreateSprite(spriteName), cubeXYZ, GetConjureConfig(model), clear);
        }

        /// <summary>
        /// Conjures the model into the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
        /// <param name="relPos"> 
        /// The number of times to use only full space lengths when conjuring in front of the Baltie.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual XSprite Conjure(XModel model, string spriteName, [DefaultValue(DefaultConjureRelPos)] int relPos, bool clear)
        {
        	if (model == null)
        	{
        		if (XExceptionManager.RaiseException)
        			throw new ArgumentNullException("model");
        		return null;
        	}
        	return Conjure(model.CreateSprite(spriteName), relPos, GetConjureConfig(model), clear);
        }

        /// <summary>
        /// Conjures the model into the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XModel model, string spriteName, bool clear)
        {
            return Conjure(model, spriteName, 1, clear);
        }

        /// <summary>
        /// Conjures the model in the cube at the position in front of the Baltie.
        /// </summary>
        /// <param name="model"> The model to conjure. </param>
		/// <returns> The conjured sprite. </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XModel model, string spriteName)
        {
            return Conjure(model, spriteName, false);
        }

        /// <summary>
        /// Conjures the model into the specified position, and optionally removes
        /// all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space. The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XModel model, Vector3Int cubeXYZ, bool clear)
        {
            return Conjure(model, null, cubeXYZ, clear);
        }

        /// <summary>
        /// Conjures the model into the specified position.
        /// </summary>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public  XSprite Conjure(XModel model, Vector3Int cubeXYZ)
        {
            return Conjure(model, cubeXYZ, false);
        }

        /// <summary>
        /// Conjures the model into the specified position, and optionally removes
        /// all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
        /// <param name="cubeX"> Zero-based index of target cube. </param>
		/// <param name="cubeY"> Zero-based index of Y axis of target cube. </param>
		/// <param name="cubeZ"> Zero-based index of Z axis of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/> is
        /// output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XModel model, int cubeX, int cubeY, int cubeZ, bool clear)
        {
            return Conjure(model, null, new Vector3Int(cubeX, cubeY, cubeZ), clear);
        }

        /// <summary>
        /// Conjures the model into the specified position.
        /// </summary>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
        /// <param name="cubeX"> Zero-based index of target cube. </param>
		/// <param name="cubeY"> Zero-based index of Y axis of target cube. </param>
		/// <param name="cubeZ"> Zero-based index of Z axis of target cube. </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/> is
        /// output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public  XSprite Conjure(XModel model, int cubeX, int cubeY, int cubeZ)
        {
            return Conjure(model, new Vector3Int(cubeX, cubeY, cubeZ), false);
        }

        /// <summary>
        /// Conjures the model into the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="model">
        /// The model to conjure.
        /// </param>
        /// <param name="relPos"> 
        /// The number of times to use only full space lengths when conjuring in front of the Baltie.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XModel model, [DefaultValue(DefaultConjureRelPos)] int relPos, bool clear)
        {
            return Conjure(model, null, relPos, clear);
        }

        /// <summary>
        /// Conjures the model in the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="model"> The model to conjure. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XModel model, bool clear)
        {
            return Conjure(model, 1, clear);
        }

        /// <summary>
        /// Conjures the model in the cube at the position in front of the Baltie.
        /// </summary>
        /// <param name="model"> The model to conjure. </param>
		/// <returns> The conjured sprite. </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure(XModel model)
        {
            return Conjure(model, false);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the specified position,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="modelName"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, string spriteName, Vector3Int cubeXYZ, bool clear)
        {
        	if (modelName == null)
        	{
        		if (XExceptionManager.RaiseException)
        			throw new ArgumentNullException("modelName");
        		return null;
        	}
            return Conjure(Baltie.GetModel(modelName), spriteName, cubeXYZ, clear);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
        /// <param name="relPos"> 
        /// The number of times to use only full space lengths when conjuring in front of the Baltie.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="modelName"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		public virtual XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, string spriteName, [DefaultValue(DefaultConjureRelPos)] int relPos, bool clear)
        {
        	if (modelName == null)
        	{
        		if (XExceptionManager.RaiseException)
        			throw new ArgumentNullException("modelName");
        		return null;
        	}
            return Conjure(Baltie.GetModel(modelName), spriteName, relPos, clear);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, string spriteName, bool clear)
        {
            return Conjure(modelName, spriteName, 1, clear);
        }

        /// <summary>
        /// Conjures the model identified by given model name in the cube at the position in front of the Baltie.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="modelName"/> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, string spriteName)
        {
            return Conjure(modelName, spriteName, false);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the specified position,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, Vector3Int cubeXYZ, bool clear)
        {
            return Conjure(modelName, null, cubeXYZ, clear);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the specified position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
        /// <param name="cubeXYZ"> Zero-based index of target cube. </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeXYZ"/> is is output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, Vector3Int cubeXYZ)
        {
            return Conjure(modelName, cubeXYZ, false);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the specified position,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
        /// <param name="cubeX"> Zero-based index of target cube. </param>
		/// <param name="cubeY"> Zero-based index of Y axis of target cube. </param>
		/// <param name="cubeZ"> Zero-based index of Z axis of target cube. </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/> is
        /// output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, int cubeX, int cubeY, int cubeZ, bool clear)
        {
            return Conjure(modelName, new Vector3Int(cubeX, cubeY, cubeZ), clear);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the specified position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
        /// <param name="cubeX"> Zero-based index of target cube. </param>
		/// <param name="cubeY"> Zero-based index of Y axis of target cube. </param>
		/// <param name="cubeZ"> Zero-based index of Z axis of target cube. </param>
		/// <returns> The conjured sprite. </returns>
		/// <exception cref="ArgumentOutOfRangeException">
        /// The <paramref name="cubeX"/>, <paramref name="cubeY"/>, or <paramref name="cubeZ"/> is
        /// output of space.
        /// The point is interpreted as space cube position.
        /// </exception>
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, int cubeX, int cubeY, int cubeZ)
        {
            return Conjure(modelName, new Vector3Int(cubeX, cubeY, cubeZ), false);
        }

        /// <summary>
        /// Conjures the model identified by given model name into the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
        /// <param name="relPos"> 
        /// The number of times to use only full space lengths when conjuring in front of the Baltie.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="modelName"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, [DefaultValue(DefaultConjureRelPos)] int relPos, bool clear)
        {
            return Conjure(modelName, null, relPos, clear);
        }

        /// <summary>
        /// Conjures the model identified by given model name in the cube at the position in front of the Baltie,
        /// and optionally removes all conjured sprites in the cube at the position.
        /// </summary>
        /// <param name="modelName">
        /// The name of the model to conjure.
        /// </param>
		/// <param name="clear">
		/// <b>true</b> to clear all sprites in the cube at the same position which were conjured by Baltie;
		/// <b>false</b> otherwise.
		/// </param>
		/// <returns> The conjured sprite. </returns>
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName, bool clear)
        {
            return Conjure(modelName, 1, clear);
        }

        /// <summary>
        /// Conjures the model identified by given model name in the cube at the position in front of the Baltie.
        /// </summary>
        /// <param name="modelName"> The name of the model to conjure. </param>
		/// <returns> The conjured sprite. </returns>
		[DefaultMethod]
		public XSprite Conjure([LiteralTypeAttribute("Model")] string modelName)
        {
            return Conjure(modelName, false);
        }

		/// <summary>
		/// Conjures the last conjured object into the specified cube position.
		/// A sprite will be copied.
		/// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual XSprite ConjureLast(string spriteName, Vector3Int cubeXYZ, bool clear)
        {
            // With nothing conjured yet, a null sprite is passed on, which throws or returns null
            // according to XExceptionManager.
            return Conjure(CreateLastConjuredObject(spriteName), cubeXYZ, lastConjuredObjectConfig, clear);
        }

        /// <summary>
        /// Conjures the last conjured object into the cube at the position in front of the Baltie.
        /// A sprite will be copied.
        /// </summary>
        public virtual XSprite ConjureLast(string spriteName, int relPos, bool clear)
        {
            return Conjure(CreateLastConjuredObject(spriteName), relPos, lastConjuredObjectConfig, clear);
        }

        /// <summary>
        /// Conjures the last conjured object in the cube at the position in front of the Baltie.
        /// A sprite will be copied.
        /// </summary>
        public XSprite ConjureLast(string spriteName, bool clear)
        {
			return ConjureLast(spriteName, DefaultConjureRelPos, clear);
        }

        /// <summary>
        /// Conjures the last conjured object in the cube at the position in front of the Baltie.
        /// A sprite will be copied.
        /// </summary>
		public XSprite ConjureLast(string spriteName)
        {
        	return ConjureLast(spriteName, false);
        }

		/// <summary>
		/// Conjures the last conjured object into the specified cube position.
		/// A sprite will be copied.
		/// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite ConjureLast(Vector3Int cubeXYZ, bool clear)
        {
            return ConjureLast(null, cubeXYZ, clear);
        }

        /// <summary>
        /// Conjures the last conjured object into the specified cube position.
        /// A sprite will be copied.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public XSprite ConjureLast(Vector3Int cubeXYZ)
        {
            return ConjureLast(cubeXYZ, false);
        }

        /// <summary>
        /// Conjures the last conjured object into the cube at the position in front of the Baltie.
        /// A sprite will be copied.
        /// </summary>
        public XSprite ConjureLast([DefaultValue(DefaultConjureRelPos)] int relPos, bool clear)
        {
            return ConjureLast(null, relPos, clear);
        }

        /// <summary>
        /// Conjures the last conjured object into the cube at the position in front of the Baltie.
        /// A sprite will be copied.
        /// </summary>
        public XSprite ConjureLast([DefaultValue(DefaultConjureRelPos)] int relPos)
        {
            return ConjureLast(relPos, false);
        }

        /// <summary>
        /// Conjures the last conjured object in the cube at the position in front of the Baltie.
        /// A sprite will be copied.
        /// </summary>
        public XSprite ConjureLast(bool clear)
        {
			return ConjureLast(DefaultConjureRelPos, clear);
        }

        /// <summary>
        /// Conjures the last conjured object in the cube at the position in front of the Baltie.
        /// A sprite will be copied.
        /// </summary>
		public XSprite ConjureLast()
		{
			return ConjureLast(DefaultConjureRelPos);
		}

		/// <summary>
		/// Conjures specified sprite to its own position without removing other sprites conjured by Baltie.
		/// </summary>
		/// <param name="sprite">
		/// The conjured sprite.
		/// </param>
		/// <returns>
		/// The conjured sprite.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="sprite"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public virtual XSprite Reconjure(XSprite sprite)
		{
			lock (SyncRoot)
			{
				if (sprite == null)
					throw new ArgumentNullException("sprite");
	            if (space == null)
	                throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));
            
				double dur = character.AnimationConjureTime / 2;
            
				PlayAnimation(character.AnimationConjure, 0, dur, null, null);
				PlaySound(BaltieSound.Conjure);
            
				space.Reconjure(sprite);

				PlayAnimation(character.AnimationConjure, dur, dur, null, null);

				return sprite;
			}
		}

		#endregion
		
		#region Position, Direction and Offsets

		/// <summary> Gets the XYZ position of the cube in front of the Baltie. </summary>
		[Browsable(false)]
		public Vector3Int FrontCubeXYZ
		{
			get { return GetFrontPosition(1); }
		}

		/// <summary> Gets the XYZ position of the cube behind the Baltie. </summary>
		[Browsable(false)]
		public Vector3Int BackCubeXYZ
		{
			get { return GetFrontPosition(-1); }
		}

		/// <summary>
		/// Returns position of the cube in front of the Baltie by XYZ coordinates.
		/// </summary>
		/// <param name="n"> The number of cubes in front of the Baltie; negative numbers mean cubes behind it. </param>
		/// <returns>Position of the cube in front of the Baltie by XYZ coordinates.</returns>
		public Vector3Int GetFrontPosition([DefaultValue(1)] int n)
		{
			lock (SyncRoot)
			{
				int dx, dz;
				GetFrontDelta(out dx, out dz);
				dx *= n;
				dz *= n;
				return new Vector3Int(baltieCubePosition.X + dx, baltieCubePosition.Y, baltieCubePosition.Z + dz);
			}
		}

		/// <summary> Returns the direction vector pointing in the front of the Baltie. </summary>
		/// <remarks>
		/// This method returns a three-dimensional normalized vector that can be used as reference in the front of the Baltie
		/// in order to determine the direction and way of movement in the space.
		/// </remarks>
		[Browsable(false)]
		[TypeConverter(typeof(Vector3Converter))]
		public Vector3 FrontDirection
		{
			get
			{
				lock (SyncRoot)
				{
					int dx, dz;
					GetFrontDelta(out dx, out dz);
					// Unit vector between cube origins one front step apart. It stays horizontal,
					// since dy is always 0.
					return Vector3.Normalize(space.GetCubePoint(new Vector3Int(dx, 0, dz), XRelativePoint.Min) - space.GetCubePoint(Vector3Int.Empty, XRelativePoint.Min));
				}
			}
		}

		#endregion
		
		#region Visibility

		void __SetVisible(bool value)
		{
			visible = value;
            // The logical flag and the sprite's visibility are kept together; this is the only
            // place both are written.
            Sprite.Visible = visible;
		}

		/// <summary> Gets or sets a value indicating whether Baltie is visible or hidden. </summary>
		/// <value> <b>true</b> if Baltie is visible; if Baltie is hidden, <c>false</c>. </value>
		/// <remarks>
		///    The Visible property of default Baltie is false (hidden).
		/// </remarks>
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool Visible
		{
			get { return visible; }
			set
			{
				lock (SyncRoot)
				{
					if (visible == value)
						return;

					// The hide sound plays while still visible and the show sound plays after
					// becoming visible. The second argument passes soundsEnabled as the force
					// flag.
					if (visible && !IsSuperSpeedy)
						PlaySound(BaltieSound.Hide, soundsEnabled);

					__SetVisible(value);

					if (visible && !IsSuperSpeedy)
						PlaySound(BaltieSound.Show, soundsEnabled);
				}
			}
		}

		/// <summary> Makes hidden Baltie visible. </summary>
		public void Show()
		{
			WaitForKeyIfIsVerySlow();
			Visible = true;
		}

		/// <summary>
		/// Changes visibility of the Baltie.
		/// </summary>
		/// <param name="show"> <b>true</b> to show the Baltie; <b>false</b> to hide it. </param>
		public void Show([DefaultValue(true)] bool show)
		{
			WaitForKeyIfIsVerySlow();
			Visible = show;
		}

		/// <summary>
		/// This method sets XYZ position of the Baltie's cube.
		/// </summary>
		/// <param name="cubeXYZ"> The new position in cubes. </param>
		void __SetPosition(Vector3Int cubeXYZ)
		{
			baltieCubePosition = cubeXYZ;
			// Without a space, only the cube index is stored; OnSpaceChanged applies it to the
			// sprite once a space is set.
			if (space != null)
                Sprite.Position = space.GetCubePoint(baltieCubePosition, XRelativePoint.YMinCenter);
		}

		void SetPosition(Vector3Int cubeXYZ, bool force)
		{
			// An unchanged position is skipped unless forced. OnInit forces it so the sprite is
			// placed even when the index already equals Empty.
			if (!force && cubeXYZ.Equals(baltieCubePosition))
				return;
			__SetPosition(cubeXYZ);
		}

		/// <summary> Moves Baltie to specified point. </summary>
		/// <param name="cubeX"> X coordinate of cube. (origin: left corner of the ground) </param>
		/// <param name="cubeY"> Y coordinate of cube. </param>
		/// <param name="cubeZ"> Z coordinate of cube. </param>
		/// <remarks> This methods shift Baltie to cube specified by param count. </remarks>
		public void SetPosition(int cubeX, int cubeY, int cubeZ)
		{
			Position = new Vector3Int(cubeX, cubeY, cubeZ);
		}

		/// <summary>Gets or sets position of Baltie in Baltie space.</summary>
		/// <value>XYZ position of Baltie by cubes.</value>
		/// <remarks> The <see cref="Position"/> enables us to set the Baltie in Baltie space. </remarks>
		[Category("Appearance")]
		public Vector3Int Position
		{
			get { return baltieCubePosition; }
			set 
			{
				lock (SyncRoot)
					SetPosition(value, false);
			}
		}

		/// <summary> Makes visible Baltie hidden. </summary>
		public void Hide()
		{
			WaitForKeyIfIsVerySlow();
			Visible = false;
		}

		/// <summary>
		/// Changes visibility of the Baltie.
		/// </summary>
		/// <param name="hide"> <b>true</b> to hide the Baltie; <b>false</b> to show it. </param>
		public void Hide([DefaultValue(true)] bool hide)
		{
			WaitForKeyIfIsVerySlow();
			Visible = !hide;
		}

		#endregion

		#region Coordinates

		/// <summary> Gets or sets position on X axis of Baltie in Baltie space. </summary>
		/// <remarks>The <b>CubeX</b> property enables you to change X coordinate same as in SetXY method. </remarks>
		[Browsable(false)]
		public int CubeX
		{
			get { return baltieCubePosition.X; }
			set 
			{
				lock (SyncRoot)
					SetPosition(value, baltieCubePosition.Y, baltieCubePosition.Z);
			}
		}

		/// <summary>
		/// Gets or sets position on X axis of Baltie in Baltie space coordinates.
		/// </summary>
		public int X
		{
			get
			{
				lock (SyncRoot)
					return (int)Cube.GetPoint(XRelativePoint.Min).X;
			}
			set
			{
				lock (SyncRoot)
					CubeX = Space.PositionXToCubePositionX(value);
			}
		}

		/// <summary>
		/// Gets or sets position on Y axis of Baltie in Baltie space coordinates.
		/// </summary>
		public int Y
		{
			get
			{
				lock (SyncRoot)
					return (int)Cube.GetPoint(XRelativePoint.Min).Y;
			}
			set
			{
				lock (SyncRoot)
					CubeY = Space.PositionYToCubePositionY(value);
			}
		}

		/// <summary>
		/// Gets or sets position on Z axis of Baltie in Baltie space coordinates.
		/// </summary>
		public int Z
		{
			get
			{
				lock (SyncRoot)
					return (int)Cube.GetPoint(XRelativePoint.Min).Z;
			}
			set
			{
				lock (SyncRoot)
					CubeZ = Space.PositionZToCubePositionZ(value);
			}
		}

		/// <summary> Gets or sets position on Y axis of Baltie in Baltie space. </summary>
		/// <remarks>
		/// The CubeY property enables you to change Y coordinate same as in SetXY method.
		/// </remarks>
		[Browsable(false)]
		public int CubeY
		{
			get {return baltieCubePosition.Y;}
			set 
			{
				lock (SyncRoot)
					SetPosition(baltieCubePosition.X, value, baltieCubePosition.Z);
			}
		}
		
		/// <summary>
		/// Gets or sets position on Z axis of Baltie in Baltie space.
		/// </summary>
		/// <remarks>
		/// The CubeZ property enables you to change Z coordinate same as in SetXY method.
		/// </remarks>
		[Browsable(false)]
		public int CubeZ
		{
			get { return baltieCubePosition.Z; }
			set 
			{
				lock (SyncRoot)
					SetPosition(baltieCubePosition.X, baltieCubePosition.Y, value);
			}
		}
		
		#endregion
		
		#region Cube

		/// <summary> Gets the cube in front of the Baltie. </summary>
		[Browsable(false)]
		public BaltieSpaceCube FrontCube
		{
			get 
			{
				lock (SyncRoot)
				{
	                if (space == null)
	                    throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));
					return space.Cubes[FrontCubeXYZ];
				}
			}
		}

		/// <summary> Gets the cube behind the Baltie. </summary>
		[Browsable(false)]
		public BaltieSpaceCube BackCube
		{
			get 
			{
				lock (SyncRoot)
				{
	                if (space == null)
	                    throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));
					return space.Cubes[BackCubeXYZ];
				}
			}
		}

		/// <summary> Gets the cube under the Baltie. </summary>
		[Browsable(false)]
		public BaltieSpaceCube Cube
		{
			get 
			{
				lock (SyncRoot)
				{
	                if (space == null)
	                    throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.NoSpace"));
					return space.Cubes[Position];
				}
			}
		}

		#endregion

		#region Conjured objects

		#region IsModelInCube

		/// <summary>
		/// Checks whether the model, given by the name model, is in the cube conjured by the index. 
		/// If the model is in the cube, the result is true. Otherwise, the result is false.
		/// </summary>
		/// <param name="modelName">
		/// The name of the model associated with the conjured sprite to check.
		/// </param>
		/// <param name="cubeX"> Zero-based index of cube on X axis. </param>
		/// <param name="cubeY"> Zero-based index of cube on Y axis. </param>
		/// <param name="cubeZ"> Zero-based index of cube on Z axis. </param>
		/// <returns> True if the cube has a conjured sprite; otherwise, false. </returns>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[DefaultMethod]
		public bool IsModelInCube([LiteralTypeAttribute("Model")] string modelName, int cubeX, int cubeY, int cubeZ)
        {
            return IsModelInCube(modelName, new Vector3Int(cubeX, cubeY, cubeZ));
        }

        /// <summary>
        /// Checks whether the cube specified by parameters contains a sprite. 
        /// If the cube has a sprite, the result is true. Otherwise, the result is false.
        /// </summary>
		/// <param name="cubeX"> Zero-based index of cube on X axis. </param>
		/// <param name="cubeY"> Zero-based index of cube on Y axis. </param>
		/// <param name="cubeZ"> Zero-based index of cube on Z axis. </param>
		/// <returns> True if the cube has a sprite; otherwise, false. </returns>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		public bool IsModelInCube(int cubeX, int cubeY, int cubeZ)
        {
            return Space.Cubes[cubeX, cubeY, cubeZ].Sprites.Count != 0;
        }

        /// <summary>
        /// Checks whether the cube specified by parameters contains a sprite associated with the given model name. 
        /// If the cube has a sprite, the result is true. Otherwise, the result is false.
        /// </summary>
		/// <param name="modelName">
		/// The name of the model associated with the conjured sprite to check.
		/// </param>
        /// <param name="cubeXYZ"> Zero-based index of the cube. </param>
		/// <returns> True if the cube has a sprite; otherwise, false. </returns>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool IsModelInCube([LiteralTypeAttribute("Model")] string modelName, Vector3Int cubeXYZ)
        {
            return Space.Cubes[cubeXYZ].ContainsModel(modelName);
        }

        /// <summary>
        /// Checks whether the front cube of the Baltie contains a sprite associated with the given model name. 
        /// If the front cube has a sprite, the result is true. Otherwise, the result is false.
        /// </summary>
		/// <param name="modelName">
		/// The name of the model associated with the conjured sprite to check.
		/// </param>
		/// <returns> True if the front cube of the Baltie has a sprite; otherwise, false. </returns>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[DefaultMethod]
		public bool IsModelInFrontOfBaltie([LiteralTypeAttribute("Model")] string modelName)
        {
        	lock (SyncRoot)
        		return IsModelInCube(modelName, FrontCubeXYZ);
        }

        /// <summary>
        /// Checks whether the front cube of the Baltie is the cube of the specified Baltie.
        /// If so, the result is <b>true</b>. Otherwise, the result is <b>false</b>.
        /// </summary>
		/// <param name="baltie"> Another Baltie object. </param>
		/// <returns> <b>true</b> if the front cube of the Baltie is the cube of the specified Baltie; otherwise, <b>false</b>. </returns>
		public bool IsModelInFrontOfBaltie(Baltie baltie)
		{
			if (baltie == null)
				return false;
			if (space == null)
				return false;
			// All three locks are held so neither Baltie can move or change space during the
			// comparison.
			lock (space.SyncRoot) lock (SyncRoot) lock (baltie.SyncRoot)
			{
				if (baltie.Space != space)
					return false;
				return FrontCubeXYZ == baltie.Cube.Position;
			}
		}

		/// <summary>
		/// Checks whether some sprite has been conjured in front of the Baltie. 
		/// If a sprite has been conjured, the result is true. Otherwise, the result is false.
		/// </summary>
		/// <returns> 
		/// True if some sprite has been conjured in front of the Baltie; otherwise, false.
		/// </returns>
		/// <exception cref="InvalidOperationException">
		/// Baltie is not placed into the cube.
		/// </exception>
		[DefaultMethod]
		public bool IsModelInFrontOfBaltie()
        {
			lock (SyncRoot)
				return FrontCube.Sprites.Count != 0;
        }

		#endregion

		#endregion

		#region Play Sounds

		/// <summary>
		/// Plays the specified event of Baltie.
		/// </summary>
		/// <param name="sound"> A sound to play. </param>
		/// <param name="force">
		/// true to play unconditionally; false to play only if SoundsEnabled is true and the Baltie is visible
		/// (otherwise, sound won't be played).
		/// </param>
		public void PlaySound(BaltieSound sound, bool force)
		{
			InitSounds();

			if (!Audio.IsInitialized)
				return;
				
			lock (SyncRoot)
			{
				if (!force)
					if (
						!soundsEnabled ||
						((!visible && !soundsEnabledIfNotVisible) || IsSuperSpeedy)
						)
						return;

				// Reading Sounds may trigger InitSounds again under the same lock.
				if (Sounds != null)
				{
					// Missing or disposed segments are skipped silently rather than reported.
					MusicSegment segment = Sounds[sound];
					if (segment != null && !segment.IsDisposed)
					{
						if (soundSprite != null)
							soundSprite.Play(segment);
					}
				}
			}
		}

		/// <summary>
		/// Plays the specified event of Baltie.
		/// </summary>
		/// <param name="sound"> A sound to play. </param>
		public void PlaySound(BaltieSound sound)
		{
			PlaySound(sound, false);
		}

		/// <summary>
		/// Plays a sound from the specified file.
		/// </summary>
		/// <param name="fileName">
		/// The name of the file with the sound to play.
		/// </param>
		/// <param name="force">
		/// true to play unconditionally; false to play only if SoundsEnabled is true and the Baltie is visible
		/// (otherwise, sound won't be played, and the return value is null reference (<b>Nothing</b> in Visual Basic)).
		/// </param>
		/// <returns> Audio media player state that represents the status of audio playback. </returns>
		/// <remarks> Currently only .WAV files can be played. </remarks>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="fileName"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		[CLSCompliant(false)]
		[DefaultMethod]
		public MusicSegmentState PlaySound(string fileName, bool force)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			string filenameOriginal = fileName;

			try
			{
				fileName = XFileResourceLocator.FindFile(fileName);

				// A missing file is reported through the catch below as a dialog, and null is
				// returned rather than an exception thrown.
				if (!File.Exists(fileName))
					throw new XRtlException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.SoundFileNotFound"), filenameOriginal);

				if (!soundsLoaded)
					InitSounds();

				if (!Audio.IsInitialized)
					return null;

				lock (SyncRoot)
				{
					if (!force)
						if (
							!soundsEnabled ||
							((!visible && !soundsEnabledIfNotVisible) || IsSuperSpeedy)
							)
							return null;

					// A new segment is created from the file on every call.
					return soundSprite.Play(new MusicSegment(fileName));
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
				new XRtlExceptionDialog().ShowDialog(ex);
				return null;
			}

		}

		/// <summary>
		/// Gets or sets a value indicating whether this Baltie play the sounds by default (plays). 
		/// These sounds are:
		/// Flying up/down, spreading/disappearing, stepping forward/backward, and so on.
		/// </summary>
		/// <value> Default value of <b>SoundsEnabled</b> property is true. </value>
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool SoundsEnabled
		{
			get { return soundsEnabled; }
			set
			{
				lock (SyncRoot)
					soundsEnabled = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this Baltie play the sounds even when be hidden. 
		/// These sounds are:
		/// Flying up/down, spreading/disappearing, stepping forward/backward, and so on.
		/// </summary>
		/// <value> Default value of <b>SoundsEnabledIfNotVisible</b> property is false. </value>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool SoundsEnabledIfNotVisible
		{
			get { return soundsEnabledIfNotVisible; }
			set { lock (SyncRoot) soundsEnabledIfNotVisible = value; }
		}

		#endregion

		#region Baltie speaks

		Object lazySpeaker;

		/// <summary>
		/// Gets or sets a <b>SpeechSynthesizer</b> object associated with this Baltie.
		/// An object of the <b>SpeechSynthesizer</b> class will be automatically initializate 
		/// when get a <b>Speaker</b> property and it's null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Browsable(false)]
		public SpeechSynthesizer Speaker
		{
			get
			{
				lock (SyncRoot)
				{
					// Created on first use. Setting null makes the next read create a new
					// synthesizer.
					if (lazySpeaker == null)
						lazySpeaker = new SpeechSynthesizer();
					return (SpeechSynthesizer)lazySpeaker;
				}
			}
			set
			{
				lock (SyncRoot)
					lazySpeaker = value;
			}
		}

		/// <summary>
		/// Baltie says the given text. 
		/// </summary>
		/// <param name="text">
		/// Text to say.
		/// </param>
		public void Say(object text)
		{
			try
			{
				WaitForKeyIfIsVerySlow();
				// The synthesizer runs on the calling thread. Exceptions are reported in a dialog
				// and not rethrown.
				if (Speaker != null && text != null)
					Speaker.Speak(text.ToString());
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
				new XRtlExceptionDialog().ShowDialog(e);
			}
		}

		#endregion
		#region Baltie message queue

		BaltieMessageQueue queue;

		/// <summary>
		/// Gets the <see cref="BaltieMessageQueue"/> object which manages messages of this Baltie.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public BaltieMessageQueue MessageQueue
		{
			get
			{
				lock (SyncRoot)
				{
					// Created on first use under the lock, so concurrent senders share one queue.
					if (queue == null)
						queue = new BaltieMessageQueue();
					return queue;
				}
			}
		}

		/// <summary>
		/// Gets (removes) a message which is already in queue.
		/// </summary>
		/// <param name="from"> A baltie which sended searched message. If <b>null</b>, later arrived message. </param>
		/// <param name="text"> Text of the message to get. If <b>null</b>, any message will be get. </param>
		/// <returns> A message which is already in queue. </returns>
		public BaltieMessage GetMessage(Baltie from, String text)
		{
			return MessageQueue.Get(from, text);
		}

		/// <summary>
		/// Waits for new message.
		/// </summary>
		/// <param name="from"> A baltie which should send searched message. If <b>null</b>, later arrived message. </param>
		/// <param name="text"> Text of the message to get. If <b>null</b>, any message will be get. </param>
		/// <returns> New message. </returns>
		public BaltieMessage WaitForText(Baltie from, String text)
		{
			return MessageQueue.WaitFor(from, text);
		}

		/// <summary>
		/// Waits for new message.
		/// </summary>
		/// <param name="from"> A baltie which should send searched message. If <b>null</b>, later arrived message. </param>
		/// <param name="text"> Text of the message to get. If <b>null</b>, any message will be get. </param>
		/// <param name="secondsTimeout">
		/// Seconds period during which the method will wait for arrival of a new message; 0 if not wait;
		/// <see cref="Single.PositiveInfinity"/> or <see cref="Single.NegativeInfinity"/> if there is no wait time limit.
		/// </param>
		/// <returns> New message. </returns>
		public BaltieMessage WaitForText(Baltie from, String text, double secondsTimeout)
		{
			// Infinite or negative timeouts are passed through as raw values without conversion to
			// milliseconds. Otherwise seconds become milliseconds; for example, 2.5 becomes 2500.
			if (double.IsPositiveInfinity(secondsTimeout) || double.IsNegativeInfinity(secondsTimeout) || secondsTimeout < 0)
				return MessageQueue.WaitFor(from, text, (int)secondsTimeout);
			return MessageQueue.WaitFor(from, text, (int)(secondsTimeout * 1000));
		}

		/// <summary>
		/// Waits for new message.
		/// </summary>
		/// <param name="from"> A baltie which should send searched message. If <b>null</b>, later arrived message. </param>
		/// <param name="text"> Text of the message to get. If <b>null</b>, any message will be get. </param>
		/// <param name="millisecondsTimeout">
		/// Milliseconds period during which the method will wait for arrival of a new message.
		/// </param>
		/// <returns> New message. </returns>
		public BaltieMessage WaitForTextMs(Baltie from, String text, int millisecondsTimeout)
		{
			return MessageQueue.WaitFor(from, text, millisecondsTimeout);
		}

		/// <summary>
		/// Sends a message to specified Baltie.
		/// </summary>
		/// <param name="to"> A baltie which should receive message.  If <b>null</b>, all balties of Baltie space will receives message. </param>
		/// <param name="text"> Text of the message to send. </param>
		public void SendText(Baltie to, String text)
		{
			BaltieMessage message = new BaltieMessage(this, to, text);
			// A null recipient broadcasts the same message object to every Baltie in the space,
			// the sender included. Without a space, nothing is sent.
			if (to == null)
			{
				BaltieSpace space = Space;
				if (space != null)
				{
					BaltieSpace.BaltieCollection balties = space.Balties;
					lock (balties.SyncRoot)
						for (int i = 0, last = balties.Count; i < last; i++)
							balties[i].MessageQueue.QueueUp(message);
				}
			}
			else
				to.MessageQueue.QueueUp(message);
		}

		#endregion

		internal void XmlWrite(XScene scene, XmlWriter writer)
		{
			lock (SyncRoot)
			{
				writer.WriteStartElement("Baltie");
				writer.WriteAttributeString("X", XmlConvert.ToString(baltieCubePosition.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(baltieCubePosition.Y));
				writer.WriteAttributeString("Z", XmlConvert.ToString(baltieCubePosition.Z));
				// Direction is written in degrees, and Speed holds the raw SpeedD value, not the
				// 0..10 Speed.
				writer.WriteAttributeString("Direction", XmlConvert.ToString(Direction));
				writer.WriteAttributeString("Speed", XmlConvert.ToString(SpeedD));
				writer.WriteAttributeString("SuperSpeed", XmlConvert.ToString(IsSuperSpeedy));
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
				writer.WriteAttributeString("ColorOfCap", converter.ConvertToInvariantString(ColorOfCap));
				writer.WriteAttributeString("ColorOfCapStar", converter.ConvertToInvariantString(ColorOfCapStar));
				writer.WriteAttributeString("ColorOfCoat", converter.ConvertToInvariantString(ColorOfCoat));
				writer.WriteAttributeString("ColorOfEyeball", converter.ConvertToInvariantString(ColorOfEyeball));
				writer.WriteAttributeString("ColorOfIris", converter.ConvertToInvariantString(ColorOfIris));
				writer.WriteAttributeString("ColorOfSkin", converter.ConvertToInvariantString(ColorOfSkin));
				writer.WriteAttributeString("Visible", XmlConvert.ToString(Visible));
				writer.WriteAttributeString("SoundsEnabled", XmlConvert.ToString(SoundsEnabled));
				writer.WriteAttributeString("SoundsEnabledIfNotVisible", XmlConvert.ToString(SoundsEnabledIfNotVisible));
				writer.WriteAttributeString("Cloudlet", XmlConvert.ToString(UsingCloudlet));
				writer.WriteAttributeString("Sound", XmlConvert.ToString(SoundsEnabled));
				writer.WriteAttributeString("Name", Name);
				writer.WriteEndElement();
			}
		}

		internal void XmlRead(XScene scene, XmlReader reader)
		{
			lock (SyncRoot)
			{
				reader.MoveToContent();
				Vector3Int relpos = Vector3Int.Empty;
				relpos.X = XmlConvert.ToInt32(reader.GetAttribute("X"));
				relpos.Y = XmlConvert.ToInt32(reader.GetAttribute("Y"));
				relpos.Z = XmlConvert.ToInt32(reader.GetAttribute("Z"));
				// Position is applied before direction and visibility.
				Position = relpos;
				// Setting Direction here may play the turn animation and sound, unless super speed
				// is already on.
				Direction = XmlConvert.ToSingle(reader.GetAttribute("Direction"));
				// The raw speed is restored through SpeedD, so IsSuperSpeedy is not recomputed and
				// is read separately on the next line.
				SpeedD = XmlConvert.ToDouble(reader.GetAttribute("Speed"));
				IsSuperSpeedy = XmlConvert.ToBoolean(reader.GetAttribute("SuperSpeed"));
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
				ColorOfCoat = (Color)converter.ConvertFromInvariantString(reader.GetAttribute("ColorOfCoat"));
				ColorOfCap = (Color)converter.ConvertFromInvariantString(reader.GetAttribute("ColorOfCap"));
				ColorOfCapStar = (Color)converter.ConvertFromInvariantString(reader.GetAttribute("ColorOfCapStar"));
				ColorOfEyeball = (Color)converter.ConvertFromInvariantString(reader.GetAttribute("ColorOfEyeball"));
				ColorOfIris = (Color)converter.ConvertFromInvariantString(reader.GetAttribute("ColorOfIris"));
				ColorOfSkin = (Color)converter.ConvertFromInvariantString(reader.GetAttribute("ColorOfSkin"));
				Visible = XmlConvert.ToBoolean(reader.GetAttribute("Visible"));
				UsingCloudlet = XmlConvert.ToBoolean(reader.GetAttribute("Cloudlet"));
				SoundsEnabled = XmlConvert.ToBoolean(reader.GetAttribute("Sound"));
				reader.ReadStartElement("Baltie");
			}
		}

		#region Colors

		/// <summary>
		/// Gets or sets <see cref="Color"/> used to color Baltie's coat and cap.
		/// </summary>
		/// <value> The color used to color Baltie's coat and cap. </value>
		/// <remarks>
		/// A color specified by value of <b>Color</b> property doesn't affect to the star on the cap, the skin, and the eyes.
		/// These items are colored by other colors set by properties <see cref="ColorOfCapStar"/>, <see cref="ColorOfSkin"/>,
		/// <see cref="ColorOfEyeball"/>, <see cref="ColorOfIris"/>, and <see cref="ColorOfEyebrow"/>.
		/// </remarks>
		[Category("Appearance")]
		public Color Color
		{
			get { return GetColor(BaltieSpriteMaterialIndex.Min); }
			// Color sets coat and cap together; the getter returns only the coat colour.
			set { SetColor(value, BaltieSpriteMaterialIndex.Min, BaltieSpriteMaterialIndex.Cap); }
		}

		/// <summary> Gets or sets <see cref="Color"/> used to color Baltie's coat. </summary>
		/// <value> The color used to color Baltie's coat. </value>
		[Category("Appearance")]
		public Color ColorOfCoat
		{
			get { return GetColor(BaltieSpriteMaterialIndex.Min); }
			set { SetColor(BaltieSpriteMaterialIndex.Min, value); }
		}

		/// <summary> Gets or sets <see cref="Color"/> used to color Baltie's hat. </summary>
		/// <value> The color used to color Baltie's hat. </value>
		[Category("Appearance")]
		public Color ColorOfCap
		{
			get { return GetColor(BaltieSpriteMaterialIndex.Cap); }
			set { SetColor(BaltieSpriteMaterialIndex.Cap, value); }
		}

		/// <summary> Gets or sets <see cref="Color"/> used to color Baltie's skin. </summary>
		/// <value> The color used to color Baltie's skin. </value>
		[Category("Appearance")]
		public Color ColorOfSkin
		{
			get { return GetColor(BaltieSpriteMaterialIndex.Skin); }
			set { SetColor(BaltieSpriteMaterialIndex.Skin, value); }
		}

		/// <summary> Gets or sets <see cref="Color"/> used to color ringlets of Baltie's eyes. </summary>
		/// <value> The color used to color ringlets of Baltie's eyes. </value>
		[Category("Appearance")]
		public Color ColorOfEyeball
		{
			get { return GetColor(BaltieSpriteMaterialIndex.Eyeball); }
			set { SetColor(BaltieSpriteMaterialIndex.Eyeball, value); }
		}

		/// <summary> Gets or sets <see cref="Color"/> used to color iris of Baltie's eyes. </summary>
		/// <value> The color used to color iris of Baltie's eyes. </value>
		[Category("Appearance")]
		public Color ColorOfIris
		{
			get { return GetColor(BaltieSpriteMaterialIndex.Iris); }
			set { SetColor(BaltieSpriteMaterialIndex.Iris, value); }
		}

		/// <summary> Gets or sets <see cref="Color"/> used to color Baltie's eyebrows. </summary>
		/// <value> The color used to color Baltie's eyebrows. </value>
		[Category("Appearance")]
		public Color ColorOfEyebrow
		{
			get { return GetColor(BaltieSpriteMaterialIndex.Eyebrow); }
			set { SetColor(BaltieSpriteMaterialIndex.Eyebrow, value); }
		}

		/// <summary> Gets or sets <see cref="Color"/> used to color a star on Baltie's cap. </summary>
		/// <value> The color used to color a star on Baltie's cap. </value>
		[Category("Appearance")]
		public Color ColorOfCapStar
		{
			get { return GetColor(BaltieSpriteMaterialIndex.CapStar); }
			set { SetColor(BaltieSpriteMaterialIndex.CapStar, value); }
		}

		/// <summary>
		/// Gets or sets colors used to color Baltie's coat, cap, cap star, skin, eyeball, iris, and eyebrow.
		/// </summary>
		/// <returns>
		/// An array with the following content:
		/// <list type="number">
		/// <item>
		/// <term> [0] - The color used to color Baltie's coat. </term></item>
		/// <item>
		/// <term> [1] - The color used to color Baltie's hat. </term></item>
		/// <item>
		/// <term> [2] - The color used to color a star on Baltie's cap. </term></item>
		/// <item>
		/// <term> [3] - The color used to color Baltie's skin. </term></item>
		/// <item>
		/// <term> [4] - The color used to color ringlets of Baltie's eyes. </term></item>
		/// <item>
		/// <term> [5] - The color used to color iris of Baltie's eyes. </term></item>
		/// <item>
		/// <term> [6] - The color used to color Baltie's eyebrows. </term></item>
		/// </list>
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="value"/> is a null reference (<b>Nothing</b> in Visual Basic).
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The <paramref name="value"/> is out of valid range.
		/// </exception>
		[Browsable(false)]
		public Color[] Colors
		{
			get
			{
				Color[] colors = new Color[(int)BaltieSpriteMaterialIndex.Max + 1];
				for (BaltieSpriteMaterialIndex x = BaltieSpriteMaterialIndex.Min; x <= BaltieSpriteMaterialIndex.Max; x++)
					colors[(int)x] = GetColor(x);
				return colors;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// Exactly one colour per material index is required (Max + 1 entries).
				if (value.Length != (int)BaltieSpriteMaterialIndex.Max + 1)
					throw new ArgumentOutOfRangeException("value", value, string.Empty);
				lock (SyncRoot)
					for (BaltieSpriteMaterialIndex x = BaltieSpriteMaterialIndex.Min; x <= BaltieSpriteMaterialIndex.Max; x++)
						SetColor(x, value[(int)x]);
			}
		}

		/// <summary> Returns object of XMaterial class which is default for Baltie specified by index. </summary>
		/// <param name="index"> The index of Baltie's sprite material. </param>
		/// <returns> Object of XMaterial class which is default for Baltie specified by index. </returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMaterial GetMaterial(BaltieSpriteMaterialIndex index)
		{
			return spriteMaterial[(int)index];
		}

		/// <summary>
		/// It returns the color corresponding to the given material.
		/// </summary>
		/// <param name="index"> The index of Baltie's sprite material. </param>
		/// <returns> The color corresponding to the part of Baltie given by GetMaterial(i) function. </returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Color GetColor(BaltieSpriteMaterialIndex index)
		{
			return GetMaterial(index).DiffuseColor;
		}

		/// <summary>
		/// This method sets the given color to the given material of the sprite.
		/// </summary>
		/// <param name="index"> The index of Baltie's sprite material. </param>
		/// <param name="value"> The color which will be set. </param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void SetColor(BaltieSpriteMaterialIndex index, Color value)
		{
			lock (SyncRoot)
			{
				XMaterial material = GetMaterial(index);
				// Diffuse and ambient are set together so the part looks the same under any light
				// mix. Because materials are shared, every matching subset changes.
				material.DiffuseColor = material.AmbientColor = value;
			}
		}

		/// <summary>
		/// Changes color of some parts of Baltie.
		/// </summary>
		/// <param name="value"> A new color. </param>
		/// <param name="index"> Indexes of Baltie parts which will be affected. </param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void SetColor(Color value, params BaltieSpriteMaterialIndex[] index)
		{
			if (index == null)
				throw new ArgumentNullException("index");
			lock (SyncRoot)
				for (int i = 0, last = index.Length; i < last; i++)
					SetColor(index[i], value);
		}

		/// <summary>
		/// This method sets one given color for all parts of Baltie.
		/// </summary>
		/// <param name="value"> A new color. </param>
		public void SetAllColors(Color value)
		{
			lock (SyncRoot)
				for (BaltieSpriteMaterialIndex x = BaltieSpriteMaterialIndex.Min; x <= BaltieSpriteMaterialIndex.Max; x++)
					SetColor(x, value);
		}

		#endregion

		#region Cubes

		#region ShowCubes

		/// <summary> Gets or sets a value that indicates whether cubes in the context of Baltie have to be visible. </summary>
		/// <value> <b>True</b> if cubes have to be visible, otherwise <b>false</b>. </value>
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowCubes
		{
			get { return cubeDecorator != null && cubeDecorator.Visible; }
			// The decorator is created on first use, so setting this before a space exists does
			// nothing.
			set { lock(SyncRoot) if (SpaceCubeDecorator != null) SpaceCubeDecorator.Visible = value; }
		}

		#endregion

		#region ShowCubesCount

		/// <summary>
		/// Gets or sets a value that indicates number of cubes in the context of Baltie. 
		/// The number of cubes is larger by one then the number of cubes that will be painted. 
		/// Suppose, if the Baltie should control three cubes, this property will get a value of 4.
		/// </summary>
		/// <value> The value shows number of cubes in the context of Baltie. The range of this value is 0-N. </value>
		[Category("Appearance")]
		[DefaultValue(0)]
		public int ShowCubesCount
		{
			get
			{
				lock(SyncRoot)
					return cubeDecorator == null ? 0 : (SpaceCubeDecorator == null ? 0 : SpaceCubeDecorator.CubesCount);
			}
			set
			{
				lock(SyncRoot)
					if (SpaceCubeDecorator == null)
						return;
				// The assignment is outside the lock and reads SpaceCubeDecorator again.
				SpaceCubeDecorator.CubesCount = value;
			}
		}

		#endregion

		#region SpaceCubeDecorator

		/// <summary>
		/// Gets the <see cref="BaltieSpaceCubeLineBoxSpriteDecorator"/> decorator of this Baltie sprite
		/// which is painting cubes near the Baltie.
		/// The <see cref="BaltieSpaceCubeLineBoxSpriteDecorator.CubesCount"/> property is not initialized, default is 0.
		/// </summary>
		[Browsable(false)]
		public BaltieSpaceCubeLineBoxSpriteDecorator SpaceCubeDecorator
		{
			get
			{
				lock (SyncRoot)
				{
					if (cubeDecorator == null)
					{
						if (space == null || Sprite == null)
							return null;
						// Created hidden; ShowCubes turns it on. It is attached to the current
						// sprite, and SetCharacter carries it over to a replacement sprite.
						cubeDecorator = new BaltieSpaceCubeLineBoxSpriteDecorator(Space.Cubes);
						cubeDecorator.Visible = false;
						Sprite.AddDecorator(cubeDecorator);
					}
					return cubeDecorator;
				}
			}
		}

		#endregion

		#endregion
		
		#region BaltieSpace

		/// <summary>
		/// Moves the Baltie sprite into the scene of the given Baltie space.
		/// </summary>
		/// <param name="value"></param>
		internal void SetSpace(BaltieSpace value)
		{
			lock (SyncRoot)
			{
				// The sprite is detached from the old scene before being added to the new one, so
				// it is never in two scenes.
				if (space != null)
					Sprite.Remove();

				if (value != null)
					value.Scene.RootSprite.Add(Sprite);

				space = value;
				// Re-places the sprite at the stored cube in the new space's coordinates.
				OnSpaceChanged();
			}
		}

		/// <summary>
		/// Gets or sets the Baltie space in which the Baltie resides. 
		/// Setting the value removes the Baltie from its current space and adds it to the new one.
		/// </summary>
		[Browsable(false)]
		public BaltieSpace Space
		{
			get { return this.space; }
			set
			{
				// Changes go through BaltieSpace.Remove and Add, not by writing the field.
				lock (SyncRoot)
					if (space != value)
					{
						if (space != null)
							space.Remove(this);
						if (value != null)
							value.Add(this);
					}
			}
		}

		/// <summary>
		/// Removes this Baltie object from the Space in which it resides.
		/// </summary>
		public void Remove()
		{
			lock (SyncRoot)
				if (space != null)
					space.Remove(this);
		}

		internal void OnSpaceChanged()
		{
			lock (SyncRoot)
				if (space != null)
					__SetPosition(baltieCubePosition);
		}

		internal void OnInit()
		{
			lock (SyncRoot)
			{
				// Reset order: hide first, so moving and the speed change are not seen.
				Hide();
				SetPosition(Vector3Int.Empty, true);
				Speed = DefaultSpeed;
			}
		}

		#endregion
		#region Sprite

		/// <summary> Gets the sprite of this Baltie. </summary>
		[Browsable(false)]
		public XSprite Sprite
		{
			get { return thisSprite; }
		}
		
		/// <summary> Gets a value indicating whether Baltie encapsulates <b>XAnimationMeshSprite</b> object or <b>XSprite</b> object. </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool IsAnimationMeshSprite
		{
			get { return thisSprite is XAnimationMeshSprite; }
		}
	
		#endregion

	}
}
