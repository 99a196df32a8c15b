// Stands in for Managed DirectX: the D3DX frame hierarchy and animation controller. Frames and
// mesh containers are built from text X files; the controller keeps time and track settings but
// moves no frames.
using System;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>A node of a frame hierarchy.</summary>
	public class Frame
	{
		public string Name { get; set; }

		public Matrix TransformationMatrix { get; set; }

		public MeshContainer MeshContainer { get; set; }

		public Frame FrameFirstChild { get; set; }

		public Frame FrameSibling { get; set; }
	}

	/// <summary>The mesh of a mesh container.</summary>
	public struct MeshData
	{
		public Mesh Mesh;
	}

	/// <summary>An effect of a mesh (the stand-in reads none).</summary>
	public struct EffectInstance
	{
	}

	/// <summary>Skinning data of a mesh (the stand-in reads none, so it never hands one out).</summary>
	public class SkinInformation
	{
		string[] boneNames = new string[0];

		/// <summary>Number of bones that move the mesh.</summary>
		public int NumberBones
		{
			get { return boneNames.Length; }
		}

		/// <summary>Name of bone <paramref name="bone"/>, which is the name of the frame that moves it.</summary>
		public string GetBoneName(int bone)
		{
			return boneNames[bone];
		}
	}

	/// <summary>The bones and attribute of a part of a skinned mesh.</summary>
	public struct BoneCombination
	{
		public int AttributeId;
		public int FaceStart;
		public int FaceCount;
		public int VertexStart;
		public int VertexCount;
		public int[] BoneId;
	}

	/// <summary>A mesh of a frame, with its materials and adjacency.</summary>
	public class MeshContainer
	{
		ExtendedMaterial[] materials;
		GraphicsStream adjacency;

		public string Name { get; set; }

		public MeshData MeshData { get; set; }

		public SkinInformation SkinInformation { get; set; }

		public MeshContainer NextContainer { get; set; }

		public ExtendedMaterial[] GetMaterials()
		{
			return materials;
		}

		public void SetMaterials(ExtendedMaterial[] value)
		{
			materials = value;
		}

		public GraphicsStream GetAdjacencyStream()
		{
			return adjacency;
		}

		public void SetAdjacency(GraphicsStream value)
		{
			adjacency = value;
		}
	}

	/// <summary>Creates the frames and mesh containers of a hierarchy being loaded.</summary>
	public abstract class AllocateHierarchy
	{
		public abstract Frame CreateFrame(string name);

		public abstract MeshContainer CreateMeshContainer(string name, MeshData meshData, ExtendedMaterial[] materials, EffectInstance[] effectInstances, GraphicsStream adjacency, SkinInformation skinInfo);
	}

	/// <summary>Receives the data objects of an X file the loader does not know.</summary>
	public abstract class LoadUserData
	{
		public abstract void LoadTopLevelData(XFileData xofChildData);

		public abstract void LoadFrameChildData(Frame frame, XFileData xofChildData);

		public abstract void LoadMeshChildData(MeshContainer meshContainer, XFileData xofChildData);
	}

	/// <summary>A loaded hierarchy: its root frame and its animations.</summary>
	public class AnimationRootFrame
	{
		Frame frameHierarchy;
		AnimationController animationController;

		internal AnimationRootFrame(Frame frameHierarchy, AnimationController animationController)
		{
			this.frameHierarchy = frameHierarchy;
			this.animationController = animationController;
		}

		public Frame FrameHierarchy
		{
			get { return frameHierarchy; }
		}

		public AnimationController AnimationController
		{
			get { return animationController; }
		}
	}

	/// <summary>A named animation of a hierarchy.</summary>
	public class AnimationSet
	{
		string name;
		double period;

		internal AnimationSet(string name, double period)
		{
			this.name = name;
			this.period = period;
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>The length of the animation in seconds.</summary>
		public double Period
		{
			get { return period; }
		}
	}

	/// <summary>Plays animation sets on tracks. The stand-in keeps the global time and each track's set, position, speed and state.</summary>
	public class AnimationController : IDisposable
	{
		bool disposed;

		/// <summary>True after <see cref="Dispose"/>.</summary>
		public bool Disposed
		{
			get { return disposed; }
		}

		public void Dispose()
		{
			disposed = true;
		}

		AnimationSet[] sets;
		AnimationSet[] trackSets;
		double[] trackPositions;
		float[] trackSpeeds;
		bool[] trackEnabled;
		int maxOutputs, maxEvents;
		double time;

		internal AnimationController(AnimationSet[] sets)
			: this(sets, 0, Math.Max(sets.Length, 1), 2, 0)
		{
		}

		AnimationController(AnimationSet[] sets, int maxOutputs, int maxSets, int maxTracks, int maxEvents)
		{
			this.sets = sets;
			this.maxOutputs = maxOutputs;
			this.maxEvents = maxEvents;
			trackSets = new AnimationSet[maxTracks];
			trackPositions = new double[maxTracks];
			trackSpeeds = new float[maxTracks];
			trackEnabled = new bool[maxTracks];
			for (int i = 0; i < maxTracks; i++)
			{
				trackSpeeds[i] = 1;
				if (i < sets.Length)
				{
					trackSets[i] = sets[i];
					trackEnabled[i] = true;
				}
			}
		}

		public int NumberAnimationSets
		{
			get { return sets.Length; }
		}

		public int MaxNumberAnimationSets
		{
			get { return Math.Max(sets.Length, 1); }
		}

		public int MaxNumberAnimationOutputs
		{
			get { return maxOutputs; }
		}

		public int MaxNumberTracks
		{
			get { return trackSets.Length; }
		}

		public int MaxNumberEvents
		{
			get { return maxEvents; }
		}

		/// <summary>The global time in seconds.</summary>
		public double Time
		{
			get { return time; }
		}

		public AnimationSet GetAnimationSet(int index)
		{
			return sets[index];
		}

		/// <summary>A controller with the same sets and the given limits, its tracks and time reset.</summary>
		public AnimationController Clone(int maxNumberAnimationOutputs, int maxNumberAnimationSets, int maxNumberTracks, int maxNumberEvents)
		{
			return new AnimationController(sets, maxNumberAnimationOutputs, maxNumberAnimationSets, maxNumberTracks, maxNumberEvents);
		}

		public void SetTrackAnimationSet(int track, AnimationSet animSet)
		{
			trackSets[track] = animSet;
		}

		public void SetTrackEnable(int track, bool enable)
		{
			trackEnabled[track] = enable;
		}

		public void SetTrackSpeed(int track, float speed)
		{
			trackSpeeds[track] = speed;
		}

		public void SetTrackPosition(int track, double position)
		{
			trackPositions[track] = position;
		}

		/// <summary>Moves the global time and every enabled track's position on by <paramref name="timeDelta"/> seconds (times the track's speed).</summary>
		public void AdvanceTime(double timeDelta, object callbackHandler)
		{
			time += timeDelta;
			for (int i = 0; i < trackPositions.Length; i++)
				if (trackEnabled[i])
					trackPositions[i] += timeDelta * trackSpeeds[i];
		}

		/// <summary>Sets the global time back to zero (track positions stay).</summary>
		public void ResetTime()
		{
			time = 0;
		}
	}
}
