/*
 * Draws line-box outlines around the grid cubes near a sprite in a BaltieSpace. PutRenderable runs
 * through the base class only while the decorator is visible. It picks the sprite's cube, or the
 * cube holding its bounding-volume center, and queues this decorator with a shared placeholder
 * sprite. Render later draws a box for each cube in a cubic block around that cube. The chosen
 * cube is kept in a field, so Render depends on PutRenderable having run first.
 */
using System;
using Microsoft.DirectX;

namespace MELMEREN.Baltie
{
	#region BaltieSpaceCubeLineBoxSpriteDecorator

	public class BaltieSpaceCubeLineBoxSpriteDecorator : XSpace.XLineBoxSpriteDecorator
	{
		private BaltieSpaceCubes cubes;
		private Vector3 offset;
		private BaltieSpaceCube cube;

		public BaltieSpaceCubeLineBoxSpriteDecorator(BaltieSpaceCubes cubes, string name, XSpace.XMaterial material) : base(name, null, material)
		{
			if(cubes == null)
				throw new ArgumentNullException("cubes");
			this.cubes = cubes;
		}

		public BaltieSpaceCubeLineBoxSpriteDecorator(BaltieSpaceCubes cubes, XSpace.XMaterial material) : base(DefaultName, null, material)
		{
			if(cubes == null)
				throw new ArgumentNullException("cubes");
			this.cubes = cubes;
		}
		
		public BaltieSpaceCubeLineBoxSpriteDecorator(BaltieSpaceCubes cubes, string name) : base(name)
		{
			if(cubes == null)
				throw new ArgumentNullException("cubes");
			this.cubes = cubes;
		}

		public BaltieSpaceCubeLineBoxSpriteDecorator(BaltieSpaceCubes cubes) : base(DefaultName)
		{
			if(cubes == null)
				throw new ArgumentNullException("cubes");
			this.cubes = cubes;
		}		

		/// <summary>
		/// Shared placeholder passed to the render queue instead of the decorated sprite; Render
		/// takes its positions from the stored cube.
		/// </summary>
		private static XSpace.XSprite emptySprite = new XSpace.XSprite();
		
		protected override void PutRenderable(XSpace.XSprite sprite, XSpace.XRenderQueue queue, XSpace.XRenderContext context)
		{
			// A count of zero queues nothing, so no boxes are drawn.
			if(this.cubeCount > 0)
			{

				cube = BaltieSpaceCube.GetCube(sprite);
				offset = sprite.WorldPosition;

				// if the sprite is not in a cube, use the cube at the center of its bounding volume
				if(cube == null)
				{
					Vector3 center = sprite.WorldBoundingVolume.Center;
					cube = cubes[cubes.Space.PositionToCubePosition(center)];
				}
					

				if(cube != null)
					queue.Add(this, emptySprite, this);

			}
		}
		
		protected override void Render(XSpace.XRenderContext context)
		{
			BaltieSpaceCubes cubes = cube.Cubes;
			if(cube.Cubes == null)
				return;
			Vector3Int pos = cube.Position;
			// Each axis runs from -(cubeCount-1) to cubeCount-1: cubeCount 1 draws only the cube
			// itself, while cubeCount 2 draws the 3x3x3 block of 27 cubes centred on it.
			for(int cx = -(cubeCount - 1); cx < cubeCount; cx++)
			{
				for(int cy = -(cubeCount - 1); cy < cubeCount; cy++)
				{
					for(int cz = -(cubeCount - 1); cz < cubeCount; cz++)
					{
						BaltieSpaceCube ccube = cubes[cx + pos.X, cy + pos.Y, cz + pos.Z];
						if(ccube != null)
						{
							XSpace.XAxisAlignedBox box = ccube.BoundingVolume;
							// The single inherited line-box primitive is reshaped and rendered
							// once for each cube.
							base.box.SetVertices(box);
							((XSpace.IXRenderablePrimitive)base.box).Render(context);
						}
					}
				}
			}
		}

		#region XBoxSpriteDecorator Q members

		public int CubesCount
		{
			get { return cubeCount; }
			set
			{
				lock(SyncRoot)
				{
					if(cubeCount != value)
					{
						// Negative counts are clamped to zero, which turns the outline off.
						if(value < 0)
						{
							value = 0;
						}
						cubeCount = value;
					}
				}
			}
		}

		#endregion XBoxSpriteDecorator Q members

		#region Data members

		private int cubeCount = 1;

		/// <summary>
		/// Default name for instances of this class.
		/// </summary>
		public static readonly string DefaultName = typeof(BaltieSpaceCubeLineBoxSpriteDecorator).FullName;

		#endregion Data members
	}

	#endregion BaltieSpaceCubeLineBoxSpriteDecorator
}
