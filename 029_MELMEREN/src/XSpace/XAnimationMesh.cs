using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// An animated mesh: a hierarchy of frames (bones) with meshes, and the controller of its
	/// animations. The frames are shared by every sprite showing the mesh: a sprite poses them
	/// (<see cref="UpdateTransform"/>), copies the pose and puts them back
	/// (<see cref="ResetTransform"/>) while holding the mesh's lock.
	/// </summary>
	public class XAnimationMesh : XDisposableObject, IXFromResource
	{
		private readonly XAnimationFrame rootFrame;
		private readonly AnimationController animationController;
		private IXResourceLocation resource;

		/// <summary>
		/// Takes over a loaded hierarchy; each frame's transformation is remembered as its initial one.
		/// </summary>
		public XAnimationMesh(AnimationRootFrame rootFrame)
		{
			if (rootFrame == null) throw new ArgumentNullException("rootFrame");
			this.rootFrame = (XAnimationFrame)rootFrame.FrameHierarchy;
			this.animationController = rootFrame.AnimationController;
			StoreInitial(this.rootFrame);
		}

		private static void StoreInitial(XAnimationFrame frame)
		{
			for (; frame != null; frame = (XAnimationFrame)frame.FrameSibling) {
				frame.InitialTransformationMatrix = frame.TransformationMatrix;
				StoreInitial((XAnimationFrame)frame.FrameFirstChild);
			}
		}

		/// <summary>The root of the frame hierarchy.</summary>
		public XAnimationFrame RootFrame
		{
			get { return rootFrame; }
		}

		/// <summary>The controller of the mesh's animations (sprites clone it).</summary>
		public AnimationController AnimationController
		{
			get { return animationController; }
		}

		/// <summary>Where the mesh was loaded from.</summary>
		public IXResourceLocation Resource
		{
			get { return resource; }
			set { resource = value; }
		}

		/// <summary>
		/// Computes each frame's combined transformation: its own times its parent's, the root's
		/// parent being <paramref name="parentTransform"/>.
		/// </summary>
		public void UpdateTransform(Matrix parentTransform)
		{
			UpdateTransform(rootFrame, parentTransform);
		}

		private static void UpdateTransform(XAnimationFrame frame, Matrix parentTransform)
		{
			for (; frame != null; frame = (XAnimationFrame)frame.FrameSibling) {
				frame.CombinedTransformationMatrix = frame.TransformationMatrix * parentTransform;
				UpdateTransform((XAnimationFrame)frame.FrameFirstChild, frame.CombinedTransformationMatrix);
			}
		}

		/// <summary>Puts every frame back to its initial transformation.</summary>
		public void ResetTransform()
		{
			ResetTransform(rootFrame);
		}

		private static void ResetTransform(XAnimationFrame frame)
		{
			for (; frame != null; frame = (XAnimationFrame)frame.FrameSibling) {
				frame.TransformationMatrix = frame.InitialTransformationMatrix;
				ResetTransform((XAnimationFrame)frame.FrameFirstChild);
			}
		}
	}
}
