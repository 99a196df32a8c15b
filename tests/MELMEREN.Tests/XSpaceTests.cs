using System;
using System.Collections;
using System.IO;
using MELMEREN.Baltie;
using MELMEREN.XSpace;
using Microsoft.DirectX;
using Xunit;

namespace MELMEREN.Tests
{
	// Placement rules of the 3D runtime: the cube grid key, the bounding box a conjured model is
	// aligned by, a model's placement config and where files are looked up.
	public class XSpaceTests
	{
		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < 1e-4f, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void CubePositionsAreKeysOfTheGrid()
		{
			Hashtable cubes = new Hashtable();
			cubes[new Vector3Int(1, 0, -2)] = "a";
			cubes[new Vector3Int(-2, 0, 1)] = "b";
			Vector3Int p = Vector3Int.Empty;
			p.X += 1;
			p.Z -= 2;
			Assert.Equal("a", cubes[p]);
			Assert.Equal("b", cubes[new Vector3Int(-2, 0, 1)]);
			Assert.Null(cubes[new Vector3Int(1, 0, 2)]);
		}

		[Fact]
		public void BoxGrowsByIncludedPointsAndNamesItsAlignPoints()
		{
			XAxisAlignedBox box = XAxisAlignedBox.Empty;
			Assert.True(box.IsEmpty);
			box.Include(new Vector3(1, 2, 3));
			box.Include(new Vector3(-1, 0, 5));
			Assert.False(box.IsEmpty);
			Near(new Vector3(2, 2, 2), box.Size);
			// The model stands on the cube floor: the middle of its bottom face.
			Near(new Vector3(0, 0, 4), box.GetPoint(XRelativePoint.YMinCenter));
			Near(new Vector3(1, 2, 5), box.GetPoint(XRelativePoint.Max));
			Near(new Vector3(1, 2, 3), box.GetVertex(3));
			Assert.Equal((float)Math.Sqrt(12) / 2, box.Radius, 4);
		}

		[Fact]
		public void TurnedBoxIsTheBoxAroundTheTurnedCorners()
		{
			XAxisAlignedBox box = new XAxisAlignedBox(new Vector3(0, 0, 0), new Vector3(4, 1, 2));
			box.Transform(Matrix.RotationY((float)Math.PI / 2) * Matrix.Translation(10, 0, 0));
			// A quarter turn about Y maps (x, z) to (z, -x).
			Near(new Vector3(10, 0, -4), box.Minimum);
			Near(new Vector3(12, 1, 0), box.Maximum);
			XAxisAlignedBox empty = XAxisAlignedBox.Empty;
			empty.Transform(Matrix.Translation(1, 1, 1));
			Assert.True(empty.IsEmpty);
		}

		[Fact]
		public void ConfigInDegreesAndCentimetersConvertsToRadiansAndMeters()
		{
			XModelConfig config = XModelConfig.Empty;
			config.RotationUnit = XModelConfig.AngleUnit.Degree;
			config.Rotation = new Vector3(0, 90, 180);
			config.PositionUnit = XModelConfig.VectorUnit.Centimeter;
			config.Position = new Vector3(250, 0, -50);
			config.ScaleUnit = XModelConfig.VectorUnit.Relative1;
			config.Scale = new Vector3(1, 2, 1);
			XModelConfig copy = config;
			config.ConvertToDefaultUnits();
			Near(new Vector3(0, (float)Math.PI / 2, (float)Math.PI), config.Rotation);
			Near(new Vector3(2.5f, 0, -0.5f), config.Position);
			Assert.Equal(XModelConfig.VectorUnit.Meter, config.PositionUnit);
			// Cube-relative scale has no default unit to go to.
			Assert.Equal(XModelConfig.VectorUnit.Relative1, config.ScaleUnit);
			Near(new Vector3(1, 2, 1), config.Scale);
			// A config is a value: the copy keeps its units.
			Assert.Equal(XModelConfig.AngleUnit.Degree, copy.RotationUnit);
		}

		[Fact]
		public void RelativeCameraChangeAddsToTheState()
		{
			XViewportMouseControllerState from = XViewportMouseControllerState.CreateDgr(new Vector3(1, 2, 3), 10, 90, 0);
			XViewportMouseControllerState change = XViewportMouseControllerState.CreateDgr(new Vector3(5, 8, 0), 15, 90, 45);
			XViewportMouseControllerState to = from + change;
			Near(new Vector3(6, 10, 3), to.Center);
			Assert.Equal(25f, to.Distance);
			Assert.Equal((float)Math.PI, to.YawAngle, 4);
			Assert.Equal((float)Math.PI / 4, to.PitchAngle, 4);
		}

		[Fact]
		public void ProjectFolderIsSearchedFirst()
		{
			string folder = Path.Combine(Path.GetTempPath(), "xspace-locator-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string oldFolder = XFileResourceLocator.ProjectFolder;
			int changes = 0;
			EventHandler counter = delegate { changes++; };
			XFileResourceLocator.ProjectFolderChanged += counter;
			try {
				File.WriteAllText(Path.Combine(folder, "MELMEREN.997.sgpm"), "");
				Assert.Null(XFileResourceLocator.FindFile("MELMEREN.997.sgpm"));
				XFileResourceLocator.ProjectFolder = folder;
				Assert.Equal(1, changes);
				Assert.Equal(Path.Combine(folder, "MELMEREN.997.sgpm"), XFileResourceLocator.FindFile("MELMEREN.997.sgpm"));
				XFileResourceLocator.Location location = XFileResourceLocator.FindFileLocation("MELMEREN.997.sgpm");
				Assert.True(location.Exists);
				Assert.Equal("MELMEREN.997.sgpm", location.FileName);
				Assert.True(XFileResourceLocator.FindFileLocation("MELMEREN.998.sgpm").IsEmpty);
				string[][] found = XFileResourceLocator.FindFiles(new System.Text.RegularExpressions.Regex(@"(?<n>MELMEREN\.\d+)\.sgpm$"), 10, "n");
				Assert.Contains(found, pair => pair[0] == folder && pair[1] == "MELMEREN.997");
			} finally {
				XFileResourceLocator.ProjectFolderChanged -= counter;
				XFileResourceLocator.ProjectFolder = oldFolder;
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TurnedSpriteStepsAlongItsNewHeading()
		{
			XSprite sprite = new XSprite();
			sprite.SetPosition(1, 0, 2);
			// A quarter turn to the right turns the forward +Z onto +X.
			sprite.RotateDgr(0, 90, 0);
			sprite.MoveLocalInDirection(new Vector3(0, 0, 1));
			Near(new Vector3(2, 0, 2), sprite.Position);

			XSprite pointed = new XSprite();
			pointed.PointAtParentLocalDirection(new Vector3(-1, 0, 0));
			pointed.MoveLocalInDirection(new Vector3(0, 0, 2));
			Near(new Vector3(-2, 0, 0), pointed.Position);
		}

		[Fact]
		public void AnimatorPlacesTheSpriteAlongItsPathThroughTheSharedTransform()
		{
			Matrix old = XSpriteAnimator.TransformMatrix;
			try {
				XSpriteAnimator.TransformMatrix = Matrix.Translation(0, 10, 0);
				XSimpleSpriteAnimator animator = new XSimpleSpriteAnimator();
				animator.Sprite = new XSprite();
				animator.StartPosition = new Vector3(0, 0, 0);
				animator.EndPosition = new Vector3(4, 0, 0);
				animator.Animate(1.0, 1.0, false);
				Near(new Vector3(4, 10, 0), animator.Sprite.Position);
				Near(new Vector3(4, 0, 0), animator.Position);
			} finally {
				XSpriteAnimator.TransformMatrix = old;
			}
		}
	}
}
