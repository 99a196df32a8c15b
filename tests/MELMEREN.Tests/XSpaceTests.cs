using System;
using System.Drawing;
using System.IO;
using MELMEREN.XSpace;
using Microsoft.DirectX;
using Xunit;

namespace MELMEREN.Tests
{
	// Rules of the 3D runtime: where files are looked up, and how a sprite moves and is animated.
	public class XSpaceTests
	{
		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < 1e-4f, "expected " + expected + ", got " + actual);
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

		// Sample 009 conjures the user's own group model "posteů.sgpg": a blank one ships beside its
		// program, and the group-model loader reads it. (The program's folder here is the test
		// runner's, so 009's is given as the folder searched first.)
		[Fact]
		public void GroupModelOfSample009IsFoundBesideItsProgramAndLoads()
		{
			string oldFolder = XFileResourceLocator.ProjectFolder;
			try {
				XFileResourceLocator.ProjectFolder = Path.Combine(Path.GetDirectoryName(typeof(XSpaceTests).Assembly.Location),
					"..", "..", "..", "..", "009_BaltieProject", "bin", "Debug");
				XSceneModel bed = Assert.IsType<XSceneModel>(XModel.Get("posteů.sgpg"));
				Assert.NotNull(bed.Scene);
			} finally {
				XFileResourceLocator.ProjectFolder = oldFolder;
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

		// A playback that fails, here on an animation index past the model's last, gives the
		// sprite its own animation back.
		[Fact]
		public void AFailedPlaybackLeavesTheSpritesAutoAnimationOn()
		{
			XAnimationMeshSprite baltie = (XAnimationMeshSprite)new MELMEREN.Baltie.Baltie().Sprite;
			XAnimationMeshSprite sprite = new XAnimationMeshSprite(baltie.Mesh);
			Assert.Throws<ArgumentOutOfRangeException>(() => sprite.PlayAnimation(sprite.AnimationCount, 0.0, 1.0, 1.0));
			Assert.True(sprite.AutoAnimation);
		}

		// An animation added without a key takes a key no other animation has, so the one added
		// under key 1 stays.
		[Fact]
		public void AnAnimationAddedWithoutAKeyKeepsTheOneUnderKeyOne()
		{
			XAnimationTable table = new XAnimationTable(new XSprite());
			XSimpleSpriteAnimator first = table.AddAnimation(1, new XSprite());
			table.AddAnimation(new XSprite());
			Assert.Same(first, table[1]);
			Assert.Equal(2, table.Count);
		}

		// Two triangles of one slanted ramp, the second further along it: their normals differ only
		// by rounding, and the triangles do not touch.
		[Fact]
		public void TrianglesOfOneRampThatLieApartDoNotCollide()
		{
			Vector3 a = new Vector3(2.4f, 0.1f, 1.2f), b = new Vector3(2.6f, 0.9f, 1.3f), c = new Vector3(3.2f, 2.9f, 0.7f);
			Vector3 u = b - a, v = c - a;
			Vector3[] further = { a + u * 3, a + u * 4.5f + v * 0.5f, a + u * 3.5f + v };
			Assert.False(new XFaceCollisionSolver().TestCollision(new[] { a, b, c }, further));
		}

		// A model whose root frame carries an animation set is an animated model.
		[Fact]
		public void FramedModelWithAnAnimationMakesAnAnimatedSprite()
		{
			string folder = Path.Combine(Path.GetTempPath(), "xspace-model-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string oldFolder = XFileResourceLocator.ProjectFolder;
			try {
				File.WriteAllText(Path.Combine(folder, "Waving.sgpm"), "xof 0303txt 0032\nFrame Body {\n Mesh BodyMesh {\n  3;\n  -0.5;0.0;0.0;,\n  0.5;0.0;0.0;,\n  0.0;1.0;0.0;;\n  1;\n  3;0,1,2;;\n }\n}\n" +
					"AnimationSet Wave {\n Animation {\n  { Body }\n  AnimationKey {\n   2;\n   2;\n   0;3;0.0,0.0,0.0;;,\n   4800;3;0.0,1.0,0.0;;;\n  }\n }\n}\n");
				XFileResourceLocator.ProjectFolder = folder;
				Assert.IsType<XAnimationMeshSprite>(XModel.Get("Waving.sgpm").CreateSprite());
			} finally {
				XFileResourceLocator.ProjectFolder = oldFolder;
				Directory.Delete(folder, true);
			}
		}

		// A group saved with a sprite left at its defaults (written as an empty element) loads back.
		[Fact]
		public void GroupWithAPlainSpriteLoadsBack()
		{
			string file = Path.Combine(Path.GetTempPath(), "xscene-" + Guid.NewGuid().ToString("N") + ".sgpg");
			try {
				XScene scene = new XScene();
				XSprite moved = new XSprite();
				moved.SetPosition(1, 2, 3);
				scene.RootSprite.Add(moved);
				scene.RootSprite.Add(new XSprite());
				scene.Save(file);
				XScene loaded = XScene.FromFile(file);
				Assert.Equal(2, loaded.RootSprite.Sprites.Count);
				Near(new Vector3(1, 2, 3), loaded.RootSprite.Sprites[0].Position);
			} finally {
				File.Delete(file);
			}
		}

		// With both "from the current position" switches on, a new start or end is taken and the
		// animator does not call itself without end.
		[Fact]
		public void AnimatorWithBothCurrentPositionSwitchesTakesANewEnd()
		{
			XSimpleSpriteAnimator animator = new XSimpleSpriteAnimator();
			animator.Sprite = new XSprite();
			animator.Sprite.SetPosition(1, 0, 0);
			animator.MoveCurrentPositionToEndPosition = true;
			animator.MoveCurrentPositionToStartPosition = true;
			animator.EndPosition = new Vector3(4, 0, 0);
			Near(new Vector3(1, 0, 0), animator.StartPosition);
			Near(new Vector3(4, 0, 0), animator.EndPosition);
		}

		// A sprite turned to face straight backwards (as a path walked toward -Z turns it) gets a
		// half turn, not an orientation of NaN that hides it.
		[Fact]
		public void SpritePointedBackwardsStepsBackwards()
		{
			XSprite sprite = new XSprite();
			sprite.PointAtParentLocalDirection(new Vector3(0, 0, -1));
			sprite.MoveLocalInDirection(new Vector3(0, 0, 1));
			Near(new Vector3(0, 0, -1), sprite.Position);
		}

		// The terrain raises the grid point it is given, and reads heights up to its edge.
		[Fact]
		public void TerrainEditsTheGridPointItIsGiven()
		{
			XTerrain terrain = XTerrain.CreateRandomTerrain(4, 4);
			float height = terrain.GetHeightAt(1, 2);
			terrain.IncreaseAt(1, 2, 1f);
			Assert.Equal(height + 1f, terrain.GetHeightAt(1, 2), 3);
			// Between the last grid point and the edge the height is read, and edits go on.
			terrain.GetHeightAt(3.5f, 2.5f);
			terrain.SetHeightAt(2, 2, 7f);
			Assert.Equal(7f, terrain.GetHeightAt(2, 2), 3);
		}

		// Text of two lines added at the cursor keeps its line break.
		[Fact]
		public void TextOfTwoLinesAddedAtTheCursorKeepsItsLines()
		{
			XTextArea2D area = new XTextArea2D(null);
			area.TextAreaSize = new Size(400, 300);
			Assert.Equal("one\ntwo", area.AddText("one\ntwo").Text);
		}

		// Text written at the cursor of a sized panel stays on it, one piece after the other.
		[Fact]
		public void TextWrittenAtAPanelsCursorStaysOnThePanel()
		{
			using (MELMEREN.Baltie.BaltiePanel panel = new MELMEREN.Baltie.BaltiePanel())
			{
				panel.Size = new Size(640, 480);
				XText2D first = panel.TextArea2D.AddText("one"), second = panel.TextArea2D.AddText("two");
				Assert.Equal(new Point(0, 0), first.PointPosition);
				Assert.Equal(0, second.PointPosition.Y);
				Assert.True(second.PointPosition.X > 0);
			}
		}

		// A text area that rescales its texts ignores a zero size (a minimized window), and its
		// texts follow the next real size.
		[Fact]
		public void RescaledTextsOutlastAZeroAreaSize()
		{
			XTextArea2D area = new XTextArea2D(null);
			area.ResizeTextsOnSizeChanged = true;
			area.TextAreaSize = new Size(400, 300);
			XText2D text = area.AddText("one", 100, 50);
			area.TextAreaSize = Size.Empty;
			area.TextAreaSize = new Size(800, 600);
			Assert.Equal(new Point(200, 100), text.PointPosition);
		}

		class BoxSprite : XSprite
		{
			protected override XAxisAlignedBox GetModelBoundingVolume()
			{
				return new XAxisAlignedBox(new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f));
			}
		}

		// Once the only sprite of a world is taken out, a sprite moved to where it stood meets
		// nothing.
		[Fact]
		public void ASpriteMovedWhereTheOnlyRemovedSpriteStoodMeetsNothing()
		{
			XWorld world = new XWorld();
			BoxSprite gone = new BoxSprite();
			world.Add(gone);
			gone.Remove();
			BoxSprite moving = new BoxSprite();
			moving.SetPosition(5, 5, 5);
			world.Add(moving);
			XSprite met = null;
			moving.Collision += delegate(XSprite sender, XSprite collision, double time, XCollisionInfo info) { met = collision; };
			moving.SetPosition(0, 0, 0);
			world.Animate();
			Assert.Null(met);
		}

		// A sprite that jumps in one step from one side of another to its far side meets nothing.
		[Fact]
		public void ASpriteThatJumpsPastAnotherMeetsNothing()
		{
			XWorld world = new XWorld();
			BoxSprite standing = new BoxSprite();
			standing.SetPosition(2, 0, 0);
			world.Add(standing);
			BoxSprite moving = new BoxSprite();
			world.Add(moving);
			world.Animate();
			XSprite met = null;
			moving.Collision += delegate(XSprite sender, XSprite collision, double time, XCollisionInfo info) { met = collision; };
			moving.SetPosition(5, 0, 0);
			world.Animate();
			Assert.Null(met);
		}
	}
}
