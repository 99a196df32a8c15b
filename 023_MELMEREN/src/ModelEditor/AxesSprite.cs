/*
 * Builds a small three-axis gizmo out of line decorators. Three coloured one-unit segments share
 * the corner (-0.5, -0.5, -0.5) and are attached to this sprite: X in blue, Y in red and Z in
 * green. Letter glyphs in matching colours are placed on three separate sprites that are exposed
 * through SpriteX/Y/Z and not added as children. Three empty position sprites, one near each axis
 * tip, are added as children and exposed read-only.
 */
using MELMEREN.XSpace;
using RENSANIA;
using Microsoft.DirectX;
using System.Drawing;

namespace MELMEREN.ModelEditor
{
	public class AxesSprite : XSprite
	{
		private XLineSpriteDecorator axisX = null;
		private XLineSpriteDecorator axisY = null;
		private XLineSpriteDecorator axisZ = null;

		private XLineSpriteDecorator letterX = null;
		private XLineSpriteDecorator letterY = null;
		private XLineSpriteDecorator letterZ = null;

		private XSprite spriteX = null;
		private XSprite spriteY = null;
		private XSprite spriteZ = null;

		private XSprite posSpriteX = null;
		private XSprite posSpriteY = null;
		private XSprite posSpriteZ = null;

		/// <summary>
		/// The setters let callers swap the letter sprites after construction.
		/// </summary>
		public XSprite SpriteX { get { return spriteX; } set { spriteX = value; } }
		public XSprite SpriteY { get { return spriteY; } set { spriteY = value; } }
		public XSprite SpriteZ { get { return spriteZ; } set { spriteZ = value; } }

		public XSprite PosSpriteX { get { return posSpriteX; } }
		public XSprite PosSpriteY { get { return posSpriteY; } }
		public XSprite PosSpriteZ { get { return posSpriteZ; } }


		public AxesSprite(string name)
		{
			base.Name = name;
			// Every axis starts at the same corner, and only the second point changes between
			// axes, so each segment runs from -0.5 to 0.5 along one axis.
			Vector3[] points = new Vector3[2];
			points[0].X = -0.5f;
			points[0].Y = -0.5f;
			points[0].Z = -0.5f;

			points[1].X = 0.5f;
			points[1].Y = -0.5f;
			points[1].Z = -0.5f;

			XMaterial bm = new XMaterial();
			bm.EmissiveColor = Color.FromArgb(0, 0, 255);
			axisX = new XLineSpriteDecorator("AxisX", points, bm);

			points[1].X = -0.5f;
			points[1].Y = 0.5f;
			points[1].Z = -0.5f;
			XMaterial rm = new XMaterial();
			rm.EmissiveColor = Color.FromArgb(255, 0, 0);
			axisY = new XLineSpriteDecorator("AxisY", points, rm);

			points[1].X = -0.5f;
			points[1].Y = -0.5f;
			points[1].Z = 0.5f;
			XMaterial gm = new XMaterial();
			gm.EmissiveColor = Color.FromArgb(0, 255, 0);
			axisZ = new XLineSpriteDecorator("AxisZ", points, gm);

			// Glyph points lie in the z = 0 plane, inside a box 0.2 wide and 0.4 tall whose
			// lower-left corner is the local origin.
			points = new Vector3[4];
			points[0].X = 0f; points[0].Y = 0f; points[0].Z = 0f;
			points[1].X = 0.2f; points[1].Y = 0.4f; points[1].Z = 0f;
			points[2].X = 0f; points[2].Y = 0.4f; points[2].Z = 0f;
			points[3].X = 0.2f; points[3].Y = 0f; points[3].Z = 0f;
			letterX = new XLineSpriteDecorator("LetterX", points, bm);
			points = new Vector3[6];
			points[0].X = 0f; points[0].Y = 0.4f; points[0].Z = 0f;
			points[1].X = 0.1f; points[1].Y = 0.2f; points[1].Z = 0f;
			points[2].X = 0.2f; points[2].Y = 0.4f; points[2].Z = 0f;
			points[3].X = 0.1f; points[3].Y = 0.2f; points[3].Z = 0f;
			points[4].X = 0.1f; points[4].Y = 0.2f; points[4].Z = 0f;
			points[5].X = 0.1f; points[5].Y = 0f; points[5].Z = 0f;
			letterY = new XLineSpriteDecorator("LetterY", points, rm);
			// letterZ reuses the six-element array allocated for letterY and overwrites every
			// point.
			points[0].X = 0f; points[0].Y = 0.4f; points[0].Z = 0f;
			points[1].X = 0.2f; points[1].Y = 0.4f; points[1].Z = 0f;
			points[2].X = 0.2f; points[2].Y = 0.4f; points[2].Z = 0f;
			points[3].X = 0f; points[3].Y = 0f; points[3].Z = 0f;
			points[4].X = 0f; points[4].Y = 0f; points[4].Z = 0f;
			points[5].X = 0.2f; points[5].Y = 0f; points[5].Z = 0f;
			letterZ = new XLineSpriteDecorator("LetterZ", points, gm);
			AddDecorator(axisX);
			AddDecorator(axisY);
			AddDecorator(axisZ);

			// Each position sprite sits 0.2 beyond its axis tip (0.5 + 0.2 = 0.7) and 0.2 in from
			// the shared corner on the other two axes (-0.5 + 0.2 = -0.3).
			posSpriteX = new XSprite();
			posSpriteY = new XSprite();
			posSpriteZ = new XSprite();

			posSpriteX.SetPosition( 0.7f, -0.3f, -0.3f);
			posSpriteY.SetPosition(-0.3f,  0.7f, -0.3f);
			posSpriteZ.SetPosition(-0.3f, -0.3f,  0.7f);

			// The letter sprites are only built and stored here. Unlike the position sprites, they
			// are never added as children of this sprite.
			spriteX = new XSprite();
			spriteY = new XSprite();
			spriteZ = new XSprite();

			spriteX.AddDecorator(letterX);
			spriteY.AddDecorator(letterY);
			spriteZ.AddDecorator(letterZ);

			Add(posSpriteX);
			Add(posSpriteY);
			Add(posSpriteZ);
		}

	}
}
