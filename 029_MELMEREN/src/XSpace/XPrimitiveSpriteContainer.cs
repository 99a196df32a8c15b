using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Font = System.Drawing.Font;
using System.Collections;
using System.ComponentModel;
using MELMEREN.XUtility;
using System.Drawing;



namespace MELMEREN.XSpace
{
	/// <summary>
	/// Represents a scene that is viewable by <see cref="XSpace"/>.
	/// </summary>
	public class XPrimitiveSpriteContainer : XSprite
	{
		#region Fields

		/// <summary>
		/// This container keeps an automatic text cursor: text added without coordinates is placed
		/// at currentTextPosition, and every text sprite added with non-empty text moves the cursor
		/// to just past its right edge.
		/// </summary>
		public readonly static Vector3 DefaultTextPosition = new Vector3(-5, 2.0f, 0);

		/// <summary>
		/// Used by every AddText shortcut that takes no color.
		/// </summary>
		private Color defaultTextColor = Color.White;
		/// <summary>
		/// Used by every line, rectangle, triangle, shape, box and face overload that takes no
		/// color.
		/// </summary>
		private Color defaultColor = Color.YellowGreen;
		/// <summary>
		/// The font is created once per container. The DefaultFont setter rejects null, so the text
		/// methods can fall back to this field when they are given a null font.
		/// </summary>
		private Font defaultFont = XFontUtility.CreateFont("Arial", 10);
		/// <summary>
		/// This is a field, not the property, because the text methods assign its X and Y one at a
		/// time. Vector3 is a struct, so C# rejects assigning a component through a property that
		/// returns a copy.
		/// </summary>
		private Vector3 currentTextPosition = DefaultTextPosition;

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new <see cref="XPrimitiveSpriteContainer"/> class.
		/// </summary>
		public XPrimitiveSpriteContainer()
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gets or sets default color of <see cref="XPrimitiveSpriteContainer"/>.
		/// </summary>
		public Color DefaultColor
		{
			get { return defaultColor; }
			// Color is a value type, so sprites that are already built kept their own copy. Only
			// sprites added after this point use the new value.
			set { defaultColor = value; }
		}

		/// <summary>
		/// Gets or sets default text color of <see cref="XPrimitiveSpriteContainer"/>.
		/// </summary>
		public Color DefaultTextColor
		{
			get { return defaultTextColor; }
			set { defaultTextColor = value; }
		}

		/// <summary>
		/// Gets or sets default font of <see cref="XPrimitiveSpriteContainer"/>.
		/// </summary>
		public Font DefaultFont
		{
			get { return defaultFont; }
			set
			{
				// Null is rejected because the positioned AddText replaces a null font with
				// defaultFont. That fallback is only reliable if this field is never null.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// The caller's Font instance is stored as is, not copied. Disposing it elsewhere
				// affects every later text call that relies on the default.
				defaultFont = value;
			}
		}

		/// <summary>
		/// Adds a new line to the scene.
		/// </summary>
		/// <param name="vertices">An array of two <see cref="Vector3"/> values.</param>
		/// <returns>Returns the new <see cref="XPrimitiveSprite"/>.</returns>
		public XPrimitiveSprite AddLine(Vector3[] vertices)
		{
			// The line overloads without a color all use defaultColor and end in the array
			// overload below.
			return AddLine(vertices, defaultColor);
		}

		/// <summary>
		/// Adds a new line to the scene.
		/// </summary>
		/// <param name="vertices">An array of two <see cref="Vector3"/> values.</param>
		/// <param name="color">The color of the new line.</param>
		public XPrimitiveSprite AddLine(Vector3[] vertices, Color color)
		{
			// The array is passed on without a length check. The start/end and coordinate
			// overloads always build exactly two points.
			XLineSprite line = new XLineSprite(vertices, color);
			// Every Add method puts the new sprite into Sprites before returning it, so the
			// returned reference already belongs to the scene.
			this.Sprites.Add(line);
			return line;
		}

		/// <summary>
		/// Adds a new line to the scene.
		/// </summary>
		/// <param name="start">The start point of the new line.</param>
		/// <param name="end">The end point of the new line.</param>
		public XPrimitiveSprite AddLine(Vector3 start, Vector3 end)
		{
			// A new array is built here, so XLineSprite never shares storage with the caller.
			Vector3[] vertices ={ start, end };
			return AddLine(vertices, defaultColor);
		}

		/// <summary>
		/// Adds a new line to the scene.
		/// </summary>
		/// <param name="start">The start point of the new line.</param>
		/// <param name="end">The end point of the new line.</param>
		/// <param name="color">The color of the new line.</param>
		public XPrimitiveSprite AddLine(Vector3 start, Vector3 end, Color color)
		{
			Vector3[] vertices ={ start, end };
			return AddLine(vertices, color);
		}

		/// <summary>
		/// Adds a new line to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the start point of the new line.</param>
		/// <param name="y1">The Y coordinate of the start point of the new line.</param>
		/// <param name="z1">The Z coordinate of the start point of the new line.</param>
		/// <param name="x2">The X coordinate of the end point of the new line.</param>
		/// <param name="y2">The Y coordinate of the end point of the new line.</param>
		/// <param name="z2">The Z coordinate of the end point of the new line.</param>
		public XPrimitiveSprite AddLine(float x1, float y1, float z1, float x2, float y2, float z2)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2) };
			return AddLine(vertices, defaultColor);
		}

		/// <summary>
		/// Adds a new line to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the start point of the new line.</param>
		/// <param name="y1">The Y coordinate of the start point of the new line.</param>
		/// <param name="z1">The Z coordinate of the start point of the new line.</param>
		/// <param name="x2">The X coordinate of the end point of the new line.</param>
		/// <param name="y2">The Y coordinate of the end point of the new line.</param>
		/// <param name="z2">The Z coordinate of the end point of the new line.</param>
		/// <param name="color">The color of the new line.</param>
        [MELMEREN.XUtility.DefaultMethod()]
		public XPrimitiveSprite AddLine(float x1, float y1, float z1, float x2, float y2, float z2, Color color)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2) };
			return AddLine(vertices, color);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of four <see cref="Vector3"/> values. The points contained
		/// in the array represent the rectangle's vertices in clockwise order.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3[] vertices)
		{
			// Passing fill false sends the call to XPathSprite, so this overload and the others
			// without a fill argument draw an outline, not a filled face.
			return _AddRectangle(vertices, defaultColor, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of four <see cref="Vector3"/> values. The points contained
		/// in the array represent the rectangle's vertices in clockwise order.
		/// </param>
		/// <param name="color">The color of the new rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3[] vertices, Color color)
		{
			// The caller's array is passed on directly. Outlines keep their point order, so the
			// array is not changed on this path.
			return _AddRectangle(vertices, color, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies rectangle's texture.
		/// </param>
		/// <param name="start">
		/// First vertex of the rectangle.
		/// </param>
		/// <param name="end">
		/// Second vertex of the rectangle.
		/// </param>
		/// <remarks>
		/// The Z coordinate of <paramref name="start"/> and <paramref name="end"/>
		/// must have the same value.
		/// </remarks>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3 start, Vector3 end, Bitmap bitmap)
		{
			// start and end become the opposite corners at indexes 0 and 2. GetRectangleVertices
			// builds the other two corners, then the textured path swaps the last two.
			return _AddRectangle(GetRectangleVertices(start, end), bitmap);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="fileName">
		/// The name of the texture file that specifies rectangle's texture.
		/// </param>
		/// <param name="start">
		/// First vertex of the rectangle.
		/// </param>
		/// <param name="end">
		/// Second vertex of the rectangle.
		/// </param>
		/// <remarks>
		/// The Z coordinate of <paramref name="start"/> and <paramref name="end"/>
		/// must have the same value.
		/// </remarks>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3 start, Vector3 end, string fileName)
		{
			// fileName goes to XSpace.CreateTexture unchanged. The Bitmap overloads, by contrast,
			// skip texture creation when the bitmap is null.
			return _AddRectangle(GetRectangleVertices(start, end), fileName);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// rectangle's texture.
		/// </param>
		/// <param name="start">
		/// First vertex of the rectangle.
		/// </param>
		/// <param name="end">
		/// Second vertex of the rectangle.
		/// </param>
		/// <remarks>
		/// The Z coordinate of <paramref name="start"/> and <paramref name="end"/>
		/// must have the same value.
		/// </remarks>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3 start, Vector3 end, Texture texture)
		{
			// A null texture is not checked here. It reaches XMaterial.CreateTextureMaterial
			// unchanged.
			return _AddRectangle(GetRectangleVertices(start, end), texture);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="start">
		/// First vertex of the rectangle.
		/// </param>
		/// <param name="end">
		/// Second vertex of the rectangle.
		/// </param>
		/// <remarks>
		/// The Z coordinate of <paramref name="start"/> and <paramref name="end"/>
		/// must have the same value.
		/// </remarks>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3 start, Vector3 end)
		{
			// This gives an outline in defaultColor, built from the two diagonal corners.
			return _AddRectangle(GetRectangleVertices(start, end), defaultColor, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="start">
		/// First vertex of the rectangle.
		/// </param>
		/// <param name="end">
		/// Second vertex of the rectangle.
		/// </param>
		/// <param name="color">
		/// The color of the rectangle.
		/// </param>
		/// <remarks>
		/// The Z coordinate of <paramref name="start"/> and <paramref name="end"/>
		/// must have the same value.
		/// </remarks>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3 start, Vector3 end, Color color)
		{
			// This gives an outline in the given color. The corner rules are described on
			// GetRectangleVertices.
			return _AddRectangle(GetRectangleVertices(start, end), color, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies rectangle's texture.
		/// </param>
		/// <param name="a">
		/// First out of four vertices of the rectangle.
		/// </param>
		/// <param name="b">
		/// Second out of four vertices of the rectangle.
		/// </param>
		/// <param name="c">
		/// Third out of four vertices of the rectangle.
		/// </param>
		/// <param name="d">
		/// Fourth out of four vertices of the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			Vector3 a, Vector3 b, Vector3 c, Vector3 d, Bitmap bitmap)
		{
			// This array is new, so the in-place swap in the textured _AddRectangle changes no
			// data the caller can see.
			Vector3[] vertices ={ a, b, c, d };
			return _AddRectangle(vertices, bitmap);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// rectangle's texture.
		/// </param>
		/// <param name="a">
		/// First out of four vertices of the rectangle.
		/// </param>
		/// <param name="b">
		/// Second out of four vertices of the rectangle.
		/// </param>
		/// <param name="c">
		/// Third out of four vertices of the rectangle.
		/// </param>
		/// <param name="d">
		/// Fourth out of four vertices of the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			Vector3 a, Vector3 b, Vector3 c, Vector3 d, Texture texture)
		{
			// This array is new, so the caller's four points are not reordered.
			Vector3[] vertices ={ a, b, c, d };
			return _AddRectangle(vertices, texture);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="fileName">
		/// The name of the texture file that specifies rectangle's texture.
		/// </param>
		/// <param name="a">
		/// First out of four vertices of the rectangle.
		/// </param>
		/// <param name="b">
		/// Second out of four vertices of the rectangle.
		/// </param>
		/// <param name="c">
		/// Third out of four vertices of the rectangle.
		/// </param>
		/// <param name="d">
		/// Fourth out of four vertices of the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			Vector3 a, Vector3 b, Vector3 c, Vector3 d, string fileName)
		{
			// This array is new. The texture file is loaded by XSpace.CreateTexture before the
			// sprite is built.
			Vector3[] vertices ={ a, b, c, d };
			return _AddRectangle(vertices, fileName);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="a">
		/// First out of four vertices of the rectangle.
		/// </param>
		/// <param name="b">
		/// Second out of four vertices of the rectangle.
		/// </param>
		/// <param name="c">
		/// Third out of four vertices of the rectangle.
		/// </param>
		/// <param name="d">
		/// Fourth out of four vertices of the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			Vector3 a, Vector3 b, Vector3 c, Vector3 d)
		{
			// This uses the four points in the order given, as an outline in defaultColor.
			Vector3[] vertices ={ a, b, c, d };
			return _AddRectangle(vertices, defaultColor, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="a">
		/// First out of four vertices of the rectangle.
		/// </param>
		/// <param name="b">
		/// Second out of four vertices of the rectangle.
		/// </param>
		/// <param name="c">
		/// Third out of four vertices of the rectangle.
		/// </param>
		/// <param name="d">
		/// Fourth out of four vertices of the rectangle.
		/// </param>
		/// <param name="color">
		/// The color of the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color color)
		{
			// This uses the four points in the order given, as an outline in the given color.
			Vector3[] vertices ={ a, b, c, d };
			return _AddRectangle(vertices, color, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the start point of the new rectangle.</param>
		/// <param name="y1">The Y coordinate of the start point of the new rectangle.</param>
		/// <param name="z1">The Z coordinate of the start point of the new rectangle.</param>
		/// <param name="x2">The X coordinate of the end point of the new rectangle.</param>
		/// <param name="y2">The Y coordinate of the end point of the new rectangle.</param>
		/// <param name="z2">The Z coordinate of the end point of the new rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(float x1, float y1, float z1, [DefaultValue(1)] float x2, float y2, [DefaultValue(1)] float z2)
		{
			// The DefaultValue attributes on x2 and z2 are component-model metadata only. C# does
			// not supply them, so callers still pass all six values.
			return _AddRectangle(GetRectangleVertices(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), defaultColor, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies rectangle's texture.
		/// </param>
		/// <param name="x1">The X coordinate of the start point of the new rectangle.</param>
		/// <param name="y1">The Y coordinate of the start point of the new rectangle.</param>
		/// <param name="z1">The Z coordinate of the start point of the new rectangle.</param>
		/// <param name="x2">The X coordinate of the end point of the new rectangle.</param>
		/// <param name="y2">The Y coordinate of the end point of the new rectangle.</param>
		/// <param name="z2">The Z coordinate of the end point of the new rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(float x1, float y1, float z1, [DefaultValue(1)] float x2, float y2, [DefaultValue(1)] float z2, Bitmap bitmap)
		{
			// The two corners go through GetRectangleVertices, so the rules there decide the plane
			// of the rectangle.
			return _AddRectangle(GetRectangleVertices(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), bitmap);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="fileName">
		/// The name of the texture file that specifies rectangle's texture.
		/// </param>
		/// <param name="x1">The X coordinate of the start point of the new rectangle.</param>
		/// <param name="y1">The Y coordinate of the start point of the new rectangle.</param>
		/// <param name="z1">The Z coordinate of the start point of the new rectangle.</param>
		/// <param name="x2">The X coordinate of the end point of the new rectangle.</param>
		/// <param name="y2">The Y coordinate of the end point of the new rectangle.</param>
		/// <param name="z2">The Z coordinate of the end point of the new rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(float x1, float y1, float z1, [DefaultValue(1)] float x2, float y2, [DefaultValue(1)] float z2, string fileName)
		{
			// Same corner expansion as the other two-corner overloads, textured from a file.
			return _AddRectangle(GetRectangleVertices(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), fileName);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// rectangle's texture.
		/// </param>
		/// <param name="x1">The X coordinate of the start point of the new rectangle.</param>
		/// <param name="y1">The Y coordinate of the start point of the new rectangle.</param>
		/// <param name="z1">The Z coordinate of the start point of the new rectangle.</param>
		/// <param name="x2">The X coordinate of the end point of the new rectangle.</param>
		/// <param name="y2">The Y coordinate of the end point of the new rectangle.</param>
		/// <param name="z2">The Z coordinate of the end point of the new rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(float x1, float y1, float z1, [DefaultValue(1)] float x2, float y2, [DefaultValue(1)] float z2, Texture texture)
		{
			// Same corner expansion as the other two-corner overloads, textured with the given
			// Texture.
			return _AddRectangle(GetRectangleVertices(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), texture);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the start point of the new rectangle.</param>
		/// <param name="y1">The Y coordinate of the start point of the new rectangle.</param>
		/// <param name="z1">The Z coordinate of the start point of the new rectangle.</param>
		/// <param name="x2">The X coordinate of the end point of the new rectangle.</param>
		/// <param name="y2">The Y coordinate of the end point of the new rectangle.</param>
		/// <param name="z2">The Z coordinate of the end point of the new rectangle.</param>
		/// <param name="color">The color of the new rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(float x1, float y1, float z1, [DefaultValue(1)] float x2, float y2, [DefaultValue(1)] float z2, Color color)
		{
			// Same corner expansion, drawn as an outline in the given color.
			return _AddRectangle(GetRectangleVertices(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), color, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies rectangle's texture.
		/// </param>
		/// <param name="x1">The X coordinate of the first point of the rectangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the rectangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the rectangle.</param>
		/// <param name="x2">The X coordinate of the second point of the rectangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the rectangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the rectangle.</param>
		/// <param name="x3">The X coordinate of the third point of the rectangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the rectangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the rectangle.</param>
		/// <param name="x4">The X coordinate of the fourth point of the rectangle.</param>
		/// <param name="y4">The Y coordinate of the fourth point of the rectangle.</param>
		/// <param name="z4">The Z coordinate of the fourth point of the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4, Bitmap bitmap)
		{
			// Four explicit corners, packed into a fresh array before the textured path reorders
			// them.
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3), new Vector3(x4, y4, z4) };
			return _AddRectangle(vertices, bitmap);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="fileName">
		/// The name of the texture file that specifies rectangle's texture.
		/// </param>
		/// <param name="x1">The X coordinate of the first point of the rectangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the rectangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the rectangle.</param>
		/// <param name="x2">The X coordinate of the second point of the rectangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the rectangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the rectangle.</param>
		/// <param name="x3">The X coordinate of the third point of the rectangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the rectangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the rectangle.</param>
		/// <param name="x4">The X coordinate of the fourth point of the rectangle.</param>
		/// <param name="y4">The Y coordinate of the fourth point of the rectangle.</param>
		/// <param name="z4">The Z coordinate of the fourth point of the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4, string fileName)
		{
			// Four explicit corners, packed into a fresh array. The texture comes from the file.
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3), new Vector3(x4, y4, z4) };
			return _AddRectangle(vertices, fileName);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// rectangle's texture.
		/// </param>
		/// <param name="x1">The X coordinate of the first point of the rectangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the rectangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the rectangle.</param>
		/// <param name="x2">The X coordinate of the second point of the rectangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the rectangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the rectangle.</param>
		/// <param name="x3">The X coordinate of the third point of the rectangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the rectangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the rectangle.</param>
		/// <param name="x4">The X coordinate of the fourth point of the rectangle.</param>
		/// <param name="y4">The Y coordinate of the fourth point of the rectangle.</param>
		/// <param name="z4">The Z coordinate of the fourth point of the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4, Texture texture)
		{
			// Four explicit corners, packed into a fresh array, with the given texture.
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3), new Vector3(x4, y4, z4) };
			return _AddRectangle(vertices, texture);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the rectangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the rectangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the rectangle.</param>
		/// <param name="x2">The X coordinate of the second point of the rectangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the rectangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the rectangle.</param>
		/// <param name="x3">The X coordinate of the third point of the rectangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the rectangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the rectangle.</param>
		/// <param name="x4">The X coordinate of the fourth point of the rectangle.</param>
		/// <param name="y4">The Y coordinate of the fourth point of the rectangle.</param>
		/// <param name="z4">The Z coordinate of the fourth point of the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4)
		{
			// Four explicit corners, outlined in defaultColor.
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3), new Vector3(x4, y4, z4) };
			return _AddRectangle(vertices, defaultColor, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the rectangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the rectangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the rectangle.</param>
		/// <param name="x2">The X coordinate of the second point of the rectangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the rectangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the rectangle.</param>
		/// <param name="x3">The X coordinate of the third point of the rectangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the rectangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the rectangle.</param>
		/// <param name="x4">The X coordinate of the fourth point of the rectangle.</param>
		/// <param name="y4">The Y coordinate of the fourth point of the rectangle.</param>
		/// <param name="z4">The Z coordinate of the fourth point of the rectangle.</param>
		/// <param name="color">The color of the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMaterialSprite AddRectangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4, Color color)
		{
			// Four explicit corners, outlined in the given color.
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3), new Vector3(x4, y4, z4) };
			return _AddRectangle(vertices, color, false);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of four <see cref="Vector3"/> values. The points contained
		/// in the array represent the rectangle's vertices in clockwise order.
		/// </param>
		/// <param name="fill">
		/// Whether or not to fill the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3[] vertices, bool fill)
		{
			// When fill is true, the caller's own array is reordered in place by _AddRectangle.
			// After the call its last two entries are swapped.
			return _AddRectangle(vertices, defaultColor, fill);
		}

		/// <summary>
		/// This is the public entry that passes the caller's array straight through. With fill
		/// true, the caller sees vertices[2] and vertices[3] exchanged after the call.
		/// </summary>
		public XMaterialSprite AddRectangle(Vector3[] vertices, Color color, bool fill)
		{
			return _AddRectangle(vertices, color, fill);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of four <see cref="Vector3"/> values. The points contained
		/// in the array represent the rectangle's vertices in clockwise order.
		/// </param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies rectangle's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		private XMaterialSprite _AddRectangle(
			Vector3[] vertices, Bitmap bitmap)
		{
			// A null bitmap skips CreateTexture and yields a null texture. A non-null bitmap is
			// turned into a new Texture on each call.
			return _AddRectangle(vertices, (bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of four <see cref="Vector3"/> values. The points contained
		/// in the array represent the rectangle's vertices in clockwise order.
		/// </param>
		/// <param name="fileName">
		/// The name of the texture file that specifies rectangle's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		private XMaterialSprite _AddRectangle(
			Vector3[] vertices, string fileName)
		{
			// Each call loads a new Texture from the file. Nothing is cached here.
			return _AddRectangle(vertices, XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of four <see cref="Vector3"/> values. The points contained
		/// in the array represent the rectangle's vertices in clockwise order.
		/// </param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// rectangle's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		private XMaterialSprite _AddRectangle(
			Vector3[] vertices, Texture texture)
		{
			// Change vertices order to add texture coordinates.
			for (int i = 2; i < vertices.Length; i += 4)
			{
				// With the usual four corners only i = 2 runs, so {a, b, c, d} becomes {a, b, d,
				// c}. The array is changed in place. The length must not be 3 more than a multiple
				// of 4, or vertices[i + 1] indexes past the end.
				Vector3 temp = vertices[i];
				vertices[i] = vertices[i + 1];
				vertices[i + 1] = temp;
			}

			// The reorder has to happen before this constructor, because the face is built from
			// the array as it stands now.
			XFaceSprite rectangle = new XFaceSprite(true, vertices,
				XMaterial.CreateTextureMaterial(texture));
			// Culling is switched off for the textured rectangle. Its side is set by the corner
			// order, which varies with the input.
			rectangle.Material.CullMode = XMaterialCullMode.None;
			// The texture coordinates are generated after the mesh exists, and therefore follow
			// the reordered corners.
			rectangle.Mesh.CreateTextureMapping(XTextureMapping.BillboardAlgorithm);

			// The sprite is registered only after its material and mapping are set, so it is
			// complete when it enters the scene.
			Sprites.Add(rectangle);
			return rectangle;
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of four <see cref="Vector3"/> values. The points contained
		/// in the array represent the rectangle's vertices in clockwise order.
		/// </param>
		/// <param name="color">The color of the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		private XMaterialSprite _AddRectangle(
			Vector3[] vertices, Color color, bool fill)
		{
			XMaterialSprite rectangle;
			// Only filled rectangles get the corner swap. Outlines keep the order given, so an
			// outline of {a, b, c, d} runs a, b, c, d.
			if (fill)
			{
				// Change vertices order to add texture coordinates.
				for (int i = 2; i < vertices.Length; i += 4)
				{
					// Same swap as the textured path. {a, b, c, d} becomes {a, b, d, c}, in place,
					// in the array that was passed in.
					Vector3 temp = vertices[i];
					vertices[i] = vertices[i + 1];
					vertices[i + 1] = temp;
				}

				// The filled rectangle uses the same XFaceSprite constructor form as the textured
				// one, but with a plain color instead of a material.
				rectangle = new XFaceSprite(true, vertices, color);
			}
			else
			{
				// The outline takes the points in their original order.
				rectangle = new XPathSprite(vertices, color);
			}

			this.Sprites.Add(rectangle);
			return rectangle;
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="start">
		/// First vertex of the rectangle.
		/// </param>
		/// <param name="end">
		/// Second vertex of the rectangle.
		/// </param>
		/// <param name="fill">
		/// Whether or not to fill the rectangle.
		/// </param>
		/// <remarks>
		/// The Z coordinate of <paramref name="start"/> and <paramref name="end"/>
		/// must have the same value.
		/// </remarks>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3 start, Vector3 end, bool fill)
		{
			// Two diagonal corners, with the fill choice and defaultColor.
			return _AddRectangle(GetRectangleVertices(start, end), defaultColor, fill);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="start">
		/// First vertex of the rectangle.
		/// </param>
		/// <param name="end">
		/// Second vertex of the rectangle.
		/// </param>
		/// <param name="color">
		/// The color of the rectangle.
		/// </param>
		/// <param name="fill">
		/// Whether or not to fill the rectangle.
		/// </param>
		/// <remarks>
		/// The Z coordinate of <paramref name="start"/> and <paramref name="end"/>
		/// must have the same value.
		/// </remarks>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(Vector3 start, Vector3 end, Color color, bool fill)
		{
			// Two diagonal corners, with the fill choice and the given color.
			return _AddRectangle(GetRectangleVertices(start, end), color, fill);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="a">
		/// First out of four vertices of the rectangle.
		/// </param>
		/// <param name="b">
		/// Second out of four vertices of the rectangle.
		/// </param>
		/// <param name="c">
		/// Third out of four vertices of the rectangle.
		/// </param>
		/// <param name="d">
		/// Fourth out of four vertices of the rectangle.
		/// </param>
		/// <param name="fill">
		/// Whether or not to fill the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			Vector3 a, Vector3 b, Vector3 c, Vector3 d, bool fill)
		{
			// Fresh array, so reordering for fill touches only this local copy.
			Vector3[] vertices ={ a, b, c, d };
			return _AddRectangle(vertices, defaultColor, fill);
		}
		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="a">
		/// First out of four vertices of the rectangle.
		/// </param>
		/// <param name="b">
		/// Second out of four vertices of the rectangle.
		/// </param>
		/// <param name="c">
		/// Third out of four vertices of the rectangle.
		/// </param>
		/// <param name="d">
		/// Fourth out of four vertices of the rectangle.
		/// </param>
		/// <param name="color">
		/// The color of the rectangle.
		/// </param>
		/// <param name="fill">
		/// Whether or not to fill the rectangle.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color color, bool fill)
		{
			// Fresh array, so reordering for fill touches only this local copy.
			Vector3[] vertices ={ a, b, c, d };
			return _AddRectangle(vertices, color, fill);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the start point of the new rectangle.</param>
		/// <param name="y1">The Y coordinate of the start point of the new rectangle.</param>
		/// <param name="z1">The Z coordinate of the start point of the new rectangle.</param>
		/// <param name="x2">The X coordinate of the end point of the new rectangle.</param>
		/// <param name="y2">The Y coordinate of the end point of the new rectangle.</param>
		/// <param name="z2">The Z coordinate of the end point of the new rectangle.</param>
		/// <param name="fill">Whether or not to fill the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(float x1, float y1, float z1, [DefaultValue(1)] float x2, float y2, [DefaultValue(1)] float z2, bool fill)
		{
			// Six coordinates as two diagonal corners. The DefaultValue attributes do not make any
			// of them optional.
			return _AddRectangle(GetRectangleVertices(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), defaultColor, fill);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the start point of the new rectangle.</param>
		/// <param name="y1">The Y coordinate of the start point of the new rectangle.</param>
		/// <param name="z1">The Z coordinate of the start point of the new rectangle.</param>
		/// <param name="x2">The X coordinate of the end point of the new rectangle.</param>
		/// <param name="y2">The Y coordinate of the end point of the new rectangle.</param>
		/// <param name="z2">The Z coordinate of the end point of the new rectangle.</param>
		/// <param name="color">The color of the new rectangle.</param>
		/// <param name="fill">Whether or not to fill the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMaterialSprite AddRectangle(float x1, float y1, float z1, [DefaultValue(1)] float x2, float y2, [DefaultValue(1)] float z2, Color color, bool fill)
		{
			// Six coordinates as two diagonal corners, with the given color and fill choice.
			return _AddRectangle(GetRectangleVertices(new Vector3(x1, y1, z1), new Vector3(x2, y2, z2)), color, fill);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the rectangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the rectangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the rectangle.</param>
		/// <param name="x2">The X coordinate of the second point of the rectangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the rectangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the rectangle.</param>
		/// <param name="x3">The X coordinate of the third point of the rectangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the rectangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the rectangle.</param>
		/// <param name="x4">The X coordinate of the fourth point of the rectangle.</param>
		/// <param name="y4">The Y coordinate of the fourth point of the rectangle.</param>
		/// <param name="z4">The Z coordinate of the fourth point of the rectangle.</param>
		/// <param name="fill">Whether or not to fill the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddRectangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4, bool fill)
		{
			// Twelve coordinates as four explicit corners in a fresh array.
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3), new Vector3(x4, y4, z4) };
			return _AddRectangle(vertices, defaultColor, fill);
		}

		/// <summary>
		/// Adds a rectangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the rectangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the rectangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the rectangle.</param>
		/// <param name="x2">The X coordinate of the second point of the rectangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the rectangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the rectangle.</param>
		/// <param name="x3">The X coordinate of the third point of the rectangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the rectangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the rectangle.</param>
		/// <param name="x4">The X coordinate of the fourth point of the rectangle.</param>
		/// <param name="y4">The Y coordinate of the fourth point of the rectangle.</param>
		/// <param name="z4">The Z coordinate of the fourth point of the rectangle.</param>
		/// <param name="color">The color of the rectangle.</param>
		/// <param name="fill">Whether or not to fill the rectangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMaterialSprite AddRectangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			float x4, float y4, float z4, Color color, bool fill)
		{
			// Twelve coordinates as four explicit corners in a fresh array, with the given color
			// and fill choice.
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3), new Vector3(x4, y4, z4) };
			return _AddRectangle(vertices, color, fill);
		}

		/// <summary>
		/// This builds four corners from two opposite corners. a always lands at index 0 and b at
		/// index 2. The other two corners each mix coordinates from a and b. If a and b share Y,
		/// the rectangle lies flat in the XZ plane. Otherwise it stands upright: its horizontal
		/// edges follow the XZ line from a to b, and its vertical edges span a.Y to b.Y. Example: a
		/// = (0,0,0), b = (1,1,1) gives (0,0,0), (0,1,0), (1,1,1), (1,0,1), all on the plane x = z.
		/// </summary>
		private Vector3[] GetRectangleVertices(Vector3 a, Vector3 b)
		{
			// This counts the axes where a is strictly greater than b; ties count as not greater.
			// If a is greater on two or three axes, the corner taken from a's X moves from index 3
			// to index 1.
			if (((a.X > b.X ? 1 : 0) + (a.Y > b.Y ? 1 : 0) + (a.Z > b.Z ? 1 : 0)) > 1)
			{
				// Equal Y means a horizontal rectangle. The two extra corners swap X and Z between
				// a and b, with every Y equal.
				if (b.Y == a.Y)
				{
					// Example: a = (2,0,2), b = (0,0,0) gives (2,0,2), (0,0,2), (0,0,0), (2,0,0).
					Vector3[] vertices2 ={
						 a, new Vector3(b.X, a.Y, a.Z), b,
						new Vector3(a.X, b.Y, b.Z)
					};
					return vertices2;
				}
				else
				{
					// Example: a = (2,1,0), b = (0,0,0) gives (2,1,0), (0,1,0), (0,0,0), (2,0,0).
					// The corner at index 1 keeps a's height and takes b's X and Z.
					Vector3[] vertices2 ={
						a, new Vector3(b.X, a.Y, b.Z), b,
						new Vector3(a.X, b.Y, a.Z)
					};
					return vertices2;

				}
			}
			else
			{
				// Here a is greater on at most one axis. The corner at index 1 takes a's X and the
				// one at index 3 takes b's X.
				if (b.Y == a.Y)
				{
					// Example: a = (0,0,0), b = (2,0,2) gives (0,0,0), (0,0,2), (2,0,2), (2,0,0).
					Vector3[] vertices1 ={
						a, new Vector3(a.X, b.Y, b.Z), b,
						new Vector3(b.X, a.Y, a.Z)
					};
					return vertices1;

				}
				else
				{
					// Example: a = (0,0,0), b = (2,1,0) gives (0,0,0), (0,1,0), (2,1,0), (2,0,0).
					// The corner at index 1 rises straight above a.
					Vector3[] vertices1 ={
						a, new Vector3(a.X, b.Y, a.Z), b,
						new Vector3(b.X, a.Y, b.Z)
					};
					return vertices1;
				}
			}
		}

		/// <include file="Triangle.xml" path='Docs/Member[@name="AddTriangle(Vector3[])"]/*' />
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMaterialSprite AddTriangle(Vector3[] vertices)
		{
			// Triangle overloads without fill produce an outline through XPathSprite.
			return AddTriangle(vertices, defaultColor, false);
		}

		/// <include file="Triangle.xml" path='Docs/Member[@name="AddTriangle(Vector3[],Color)"]/*' />
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMaterialSprite AddTriangle(Vector3[] vertices, Color color)
		{
			// The vertex count is not checked here. Whatever the array holds goes to the sprite
			// constructor.
			return AddTriangle(vertices, color, false);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="a">First vertex of the triangle.</param>
		/// <param name="b">Second vertex of the triangle.</param>
		/// <param name="c">Third vertex of the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddTriangle(
			Vector3 a, Vector3 b, Vector3 c)
		{
			// The three points are packed into a fresh array in the order given.
			Vector3[] vertices ={ a, b, c };
			// Outline in defaultColor.
			return AddTriangle(vertices, defaultColor, false);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="a">First vertex of the triangle.</param>
		/// <param name="b">Second vertex of the triangle.</param>
		/// <param name="c">Third vertex of the triangle.</param>
		/// <param name="color">The color of the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddTriangle(
			Vector3 a, Vector3 b, Vector3 c, Color color)
		{
			Vector3[] vertices ={ a, b, c };
			// Outline in the given color.
			return AddTriangle(vertices, color, false);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the triangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the triangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the triangle.</param>
		/// <param name="x2">The X coordinate of the second point of the triangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the triangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the triangle.</param>
		/// <param name="x3">The X coordinate of the third point of the triangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the triangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddTriangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3) };
			// Nine coordinates become three points, outlined in defaultColor.
			return AddTriangle(vertices, defaultColor, false);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the triangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the triangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the triangle.</param>
		/// <param name="x2">The X coordinate of the second point of the triangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the triangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the triangle.</param>
		/// <param name="x3">The X coordinate of the third point of the triangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the triangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the triangle.</param>
		/// <param name="color">The color of the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddTriangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3, Color color)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3) };
			// Nine coordinates become three points, outlined in the given color.
			return AddTriangle(vertices, color, false);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of three <see cref="Vector3"/> values.
		/// </param>
		/// <param name="fill">Whether or not to fill the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMaterialSprite AddTriangle(Vector3[] vertices, bool fill)
		{
			// With fill true the triangle becomes a face in defaultColor. Unlike rectangles,
			// triangles are never reordered.
			return AddTriangle(vertices, defaultColor, fill);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of three <see cref="Vector3"/> values.
		/// </param>
		/// <param name="color">The color of the triangle.</param>
		/// <param name="fill">Whether or not to fill the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMaterialSprite AddTriangle(
			Vector3[] vertices, Color color, bool fill)
		{
			XMaterialSprite triangle;
			// Unlike _AddRectangle, neither branch reorders the points, so the caller's array is
			// not changed.
			if (fill)
			{
				// This uses the XFaceSprite constructor without the leading flag that the
				// rectangle paths pass.
				triangle = new XFaceSprite(vertices, color);
			}
			else
			{
				// The outline follows the points in the order given.
				triangle = new XPathSprite(vertices, color);
			}

			// Registered in Sprites before being returned, like every other Add method.
			this.Sprites.Add(triangle);
			return triangle;
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="a">First vertex of the triangle.</param>
		/// <param name="b">Second vertex of the triangle.</param>
		/// <param name="c">Third vertex of the triangle.</param>
		/// <param name="fill">Whether or not to fill the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddTriangle(
			Vector3 a, Vector3 b, Vector3 c, bool fill)
		{
			Vector3[] vertices ={ a, b, c };
			// Fresh three-point array, with defaultColor and the fill choice.
			return AddTriangle(vertices, defaultColor, fill);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="a">First vertex of the triangle.</param>
		/// <param name="b">Second vertex of the triangle.</param>
		/// <param name="c">Third vertex of the triangle.</param>
		/// <param name="color">The color of the triangle.</param>
		/// <param name="fill">Whether or not to fill the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddTriangle(
			Vector3 a, Vector3 b, Vector3 c, Color color, bool fill)
		{
			Vector3[] vertices ={ a, b, c };
			// Fresh three-point array, with the given color and fill choice.
			return AddTriangle(vertices, color, fill);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the triangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the triangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the triangle.</param>
		/// <param name="x2">The X coordinate of the second point of the triangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the triangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the triangle.</param>
		/// <param name="x3">The X coordinate of the third point of the triangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the triangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the triangle.</param>
		/// <param name="fill">Whether or not to fill the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMaterialSprite AddTriangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3, bool fill)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3) };
			// Nine coordinates, with defaultColor and the fill choice.
			return AddTriangle(vertices, defaultColor, fill);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="x1">The X coordinate of the first point of the triangle.</param>
		/// <param name="y1">The Y coordinate of the first point of the triangle.</param>
		/// <param name="z1">The Z coordinate of the first point of the triangle.</param>
		/// <param name="x2">The X coordinate of the second point of the triangle.</param>
		/// <param name="y2">The Y coordinate of the second point of the triangle.</param>
		/// <param name="z2">The Z coordinate of the second point of the triangle.</param>
		/// <param name="x3">The X coordinate of the third point of the triangle.</param>
		/// <param name="y3">The Y coordinate of the third point of the triangle.</param>
		/// <param name="z3">The Z coordinate of the third point of the triangle.</param>
		/// <param name="color">The color of the triangle.</param>
		/// <param name="fill">Whether or not to fill the triangle.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddTriangle(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3,
			Color color, bool fill)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3) };
			// Nine coordinates, with the given color and fill choice.
			return AddTriangle(vertices, color, fill);
		}

		/// <summary>
		/// Crea un array de vectores a partir de una colección de puntos.
		/// </summary>
		/// <param name="points">
		/// Una colección de <see cref="Vector2"/> o de puntos en donde cada dos puntos
		/// representa un vector.
		/// </param>
		/// <returns>Retorna un array de <see cref="Vector2"/></returns>
		private Vector2[] _CreateVectors(ICollection points)
		{
			// A null collection is the only case rejected with ArgumentNullException. A null or
			// empty float array fails later with ArgumentOutOfRangeException.
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			// Only the first element decides the path. A collection that starts with a Vector2 is
			// converted as Vector2 values throughout, and anything else is converted as floats.
			if (points.Count > 0)
			{
				// The enumerator is used only to peek at the first element. The conversion below
				// walks the collection again from the start.
				IEnumerator iEnumerator = points.GetEnumerator();
				iEnumerator.Reset();
				iEnumerator.MoveNext();

				// A null first element is not a Vector2, so it sends the whole collection down the
				// float path.
				if ((iEnumerator.Current != null) &&
					(iEnumerator.Current.GetType().Equals(typeof(Vector2))))
				{
					// Vector2 elements are taken as they are, one per point. They are not split
					// into pairs.
					return (Vector2[])XCollectionUtility.ToArray(points, typeof(Vector2));
				}
			}
			// An empty collection also reaches this line. The float overload then rejects the
			// empty array.
			float[] points_ = (float[])XCollectionUtility.ToArray(points, typeof(float));
			return _CreateVectors(points_);
		}

		/// <summary>
		/// Crea un array de vectores a partir de una colección de puntos.
		/// </summary>
		/// <param name="points">
		/// Una colección de puntos en donde cada dos puntos representa un vector.
		/// </param>
		/// <returns>Retorna un array de <see cref="Vector2"/></returns>
		private Vector2[] _CreateVectors(float[] points)
		{
			// Null and empty both throw ArgumentOutOfRangeException, with the array itself as the
			// reported actual value.
			if ((points == null) || (points.Length == 0))
			{
				throw new ArgumentOutOfRangeException("points", points, string.Empty);
			}
			// Rounding up keeps an odd trailing value. Example: 5 floats give (5 + 1) / 2 = 3
			// points.
			Vector2[] vectors = new Vector2[(points.Length + 1) / 2];

			for (int index = 0; index < vectors.Length; index++)
			{
				// Even indexes hold X and odd indexes hold Y. Example: {1, 2, 3} gives (1, 2) and
				// (3, 0).
				vectors[index].X = points[index * 2];
				// This is false only for the last point when the input count is odd.
				if ((index * 2 + 1) < points.Length)
				{
					vectors[index].Y = points[index * 2 + 1];
				}
				else
				{
					// A missing Y is taken as 0, never read past the end.
					vectors[index].Y = 0;
				}
			}
			return vectors;
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments,
			params float[] points)
		{
			// The floats pair up as X, Y. With no values after segments, params passes an empty
			// array and _CreateVectors throws.
			return AddCircular(x, y, z, segments, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Color color,
			params float[] points)
		{
			// The floats are paired as described on _CreateVectors; the result is drawn as an
			// outline in the given color.
			return AddCircular(x, y, z, segments, color, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the object.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Color color, bool fill,
			params float[] points)
		{
			// The floats are paired as described on _CreateVectors, with both the color and fill
			// choice passed through.
			return AddCircular(x, y, z, segments, color, fill, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="fill">Whether or not to fill the object.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, bool fill,
			params float[] points)
		{
			// The floats are paired as described on _CreateVectors, using defaultColor and the
			// fill choice.
			return AddCircular(x, y, z, segments, fill, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies object's texture.
		/// </param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Bitmap bitmap,
			params float[] points)
		{
			// The floats are paired first, then the bitmap becomes a texture, or null when it is
			// null.
			return AddCircular(x, y, z, segments, bitmap, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// object's texture.
		/// </param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Texture texture,
			params float[] points)
		{
			// The floats are paired, then go to the textured Vector2 overload.
			return AddCircular(x, y, z, segments, texture, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies object's texture.
		/// </param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, string fileName,
			params float[] points)
		{
			// The floats are paired, then the texture file is loaded by XSpace.CreateTexture.
			return AddCircular(x, y, z, segments, fileName, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments,
			ICollection points)
		{
			// The collection may hold Vector2 values or flat floats. Only its first element
			// decides which.
			return AddCircular(x, y, z, segments, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Color color,
			ICollection points)
		{
			// Same collection rule as above, in the given color.
			return AddCircular(x, y, z, segments, color, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the object.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Color color, bool fill,
			ICollection points)
		{
			// Same collection rule as above, with the color and fill choice passed through.
			return AddCircular(x, y, z, segments, color, fill, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="fill">Whether or not to fill the object.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, bool fill,
			ICollection points)
		{
			// Same collection rule as above, in defaultColor.
			return AddCircular(x, y, z, segments, fill, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies object's texture.
		/// </param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Bitmap bitmap,
			ICollection points)
		{
			// Same collection rule as above, textured from the bitmap or untextured when it is
			// null.
			return AddCircular(x, y, z, segments, bitmap, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// object's texture.
		/// </param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Texture texture,
			ICollection points)
		{
			// Same collection rule as above, with the given texture.
			return AddCircular(x, y, z, segments, texture, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies object's texture.
		/// </param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, string fileName,
			ICollection points)
		{
			// Same collection rule as above, textured from the file.
			return AddCircular(x, y, z, segments, fileName, _CreateVectors(points));
		}

		/// <summary>
		/// Adds a cirular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="points">
		/// An array of <see cref="Vector2"/> values.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments,
			params Vector2[] points)
		{
			// Plain Vector2 points without a fill choice give an outline in defaultColor.
			return AddCircular(x, y, z, segments, false, points);
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="points">
		/// An array of <see cref="Vector2"/> values.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Color color,
			params Vector2[] points)
		{
			// Plain Vector2 points with a color give an outline.
			return AddCircular(x, y, z, segments, color, false, points);
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the object.</param>
		/// <param name="points">
		/// An array of <see cref="Vector2"/> values.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Color color, bool fill,
			params Vector2[] points)
		{
			// The profile is swept a full turn, 2 * PI radians. The fill choice goes into the
			// material and also decides the render mode below.
			XMeshSprite shape = new XMeshSprite(new XCircularMesh(
				points, segments, (float)Math.PI * 2,
				XMaterialSprite.GetSimpleMaterial(color, fill, true)));
			// The material alone does not make an unfilled shape show as lines. The sprite also
			// has to be switched to wireframe.
			if (!fill)
			{
				shape.RenderDetail = FillMode.WireFrame;
			}
			// x, y and z become the sprite's Position. They are not added to the profile points,
			// which stay in the mesh's own space.
			shape.Position = new Vector3(x, y, z);

			// Registered only after the position and render mode are set.
			Sprites.Add(shape);
			return shape;
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="fill">Whether or not to fill the object.</param>
		/// <param name="points">
		/// An array of <see cref="Vector2"/> values.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, bool fill,
			params Vector2[] points)
		{
			// defaultColor, with the fill choice passed through.
			return AddCircular(x, y, z, segments, defaultColor, fill, points);
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies object's texture.
		/// </param>
		/// <param name="points">
		/// An array of <see cref="Vector2"/> values.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, Bitmap bitmap,
			params Vector2[] points)
		{
			// A null bitmap gives a null texture. A non-null one is turned into a new Texture on
			// each call.
			return AddCircular(x, y, z, segments, bitmap == null ? null :
				XSpace.CreateTexture(bitmap), points);
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies object's texture.
		/// </param>
		/// <param name="points">
		/// An array of <see cref="Vector2"/> values.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments, string fileName,
			params Vector2[] points)
		{
			// A new texture is loaded from the file on each call.
			return AddCircular(x, y, z, segments, XSpace.CreateTexture(fileName), points);
		}

		/// <summary>
		/// Adds a circular object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="segments">Number of edges used for rendering.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// object's texture.
		/// </param>
		/// <param name="points">
		/// An array of <see cref="Vector2"/> values.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddCircular(
			float x, float y, float z, [DefaultValue(10)] int segments,
			Texture texture, params Vector2[] points)
		{
			// Full 2 * PI sweep with a texture material. This path sets no wireframe mode, so
			// textured shapes are always solid.
			XMeshSprite shape = new XMeshSprite(new XCircularMesh(
				points, segments, (float)Math.PI * 2,
				XMaterial.CreateTextureMaterial(texture)));
			shape.Position = new Vector3(x, y, z);
			// Culling is switched off on the mesh's material after construction, the same as for
			// the other textured shapes.
			shape.Mesh.Material.CullMode = XMaterialCullMode.None;

			Sprites.Add(shape);
			return shape;
		}

		/// <summary>
		/// Adds a random terrain to the scene.
		/// </summary>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddRandomTerrain()
		{
			// The size and height are left to XTerrain.CreateRandomTerrain's own defaults.
			return _AddTerrain(XTerrain.CreateRandomTerrain());
		}

		/// <summary>
		/// Adds a random terrain to the scene.
		/// </summary>
		/// <param name="width">The number of X points in the terrain.</param>
		/// <param name="length">The number of Z points in the terrain.</param>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length)
		{
			// Each axis needs at least two points, so at least one span exists between them. 0, 1
			// and negative values are rejected before anything is built.
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			// Nothing is added to Sprites when the size check throws.
			return _AddTerrain(XTerrain.CreateRandomTerrain(width, length));
		}

		/// <summary>
		/// This is the single place where terrains are registered. The public overloads only
		/// validate and build.
		/// </summary>
		private XTerrain _AddTerrain(XTerrain terrain)
		{
			Sprites.Add(terrain);
			return terrain;
		}

		/// <summary>
		/// height must be above zero. mountain is passed on without any check here.
		/// </summary>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, int mountain)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			// Zero is rejected along with negative values.
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateRandomTerrain(width, length, height, mountain));
		}

		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateRandomTerrain(width, length, height));
		}

		/// <summary>
		/// The texture bitmap is not checked for null here. It goes to XTerrain unchanged.
		/// </summary>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length, Bitmap texture)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateRandomTerrain(width, length, texture));
		}

		/// <summary>
		/// Only the size is validated. A null Texture is passed on.
		/// </summary>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			Texture texture)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateRandomTerrain(width, length, texture));
		}

		/// <summary>
		/// Same size and height rules as above. mountain and texture are not checked.
		/// </summary>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, int mountain, Bitmap texture)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			return _AddTerrain(
				XTerrain.CreateRandomTerrain(width, length, height, mountain, texture));
		}

		/// <summary>
		/// Same size and height rules as above. mountain and texture are not checked.
		/// </summary>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, int mountain,
			Texture texture)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			return _AddTerrain(
				XTerrain.CreateRandomTerrain(width, length, height, mountain, texture));
		}

		/// <summary>
		/// Same size and height rules as above. The texture bitmap is not checked.
		/// </summary>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, Bitmap texture)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateRandomTerrain(width, length, height, texture));
		}

		/// <summary>
		/// Same size and height rules as above. The texture is not checked.
		/// </summary>
		public XTerrain AddRandomTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, Texture texture)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateRandomTerrain(width, length, height, texture));
		}

		/// <summary>
		/// Adds a terrain to the scene.
		/// </summary>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddTerrain()
		{
			// The grid comes entirely from XTerrain.CreateTerrain's defaults.
			return _AddTerrain(XTerrain.CreateTerrain());
		}

		public XTerrain AddTerrain(Bitmap heightMap)
		{
			// The height map is required on every height-map overload. The texture never is.
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}

			return _AddTerrain(XTerrain.CreateTerrain(heightMap));
		}

		/// <summary>
		/// Only the height map is checked. A null texture is passed through.
		/// </summary>
		public XTerrain AddTerrain(Bitmap heightMap, Bitmap texture)
		{
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}

			return _AddTerrain(XTerrain.CreateTerrain(heightMap, texture));
		}

		/// <summary>
		/// Adds a terrain to the scene.
		/// </summary>
		/// <param name="width">The number of X points in the terrain.</param>
		/// <param name="length">The number of Z points in the terrain.</param>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length)
		{
			// Same two-point minimum per axis as the random terrains.
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateTerrain(width, length));
		}

		/// <summary>
		/// The size is checked before the height map, so a bad size is reported even when the
		/// height map is also null.
		/// </summary>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			Bitmap heightMap)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}
			return _AddTerrain(XTerrain.CreateTerrain(width, length, heightMap));
		}

		/// <summary>
		/// Adds a terrain to the scene.
		/// </summary>
		/// <param name="width">The number of X points in the terrain.</param>
		/// <param name="length">The number of Z points in the terrain.</param>
		/// <param name="texture">
		/// A <see cref="Bitmap"/> that specifies terrain's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			Bitmap heightMap, Bitmap texture)
		{
			// Checks run in the order width, length, then heightMap. The first failing one decides
			// the exception.
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}
			return _AddTerrain(XTerrain.CreateTerrain(width, length, heightMap, texture));
		}

		/// <summary>
		/// Adds a terrain to the scene.
		/// </summary>
		/// <param name="width">The number of X points in the terrain.</param>
		/// <param name="length">The number of Z points in the terrain.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// terrain's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			Bitmap heightMap, Texture texture)
		{
			// Same checks and order as above. The Texture itself is not checked.
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}
			return _AddTerrain(XTerrain.CreateTerrain(width, length, heightMap, texture));
		}

		/// <summary>
		/// Both the size and the positive height are enforced before the terrain is built.
		/// </summary>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			return _AddTerrain(XTerrain.CreateTerrain(width, length, height));
		}

		/// <summary>
		/// Checks run in the order width, length, height, then heightMap.
		/// </summary>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, Bitmap heightMap)
		{
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}
			return _AddTerrain(XTerrain.CreateTerrain(width, length, height, heightMap));
		}

		/// <summary>
		/// Adds a terrain to the scene.
		/// </summary>
		/// <param name="width">The number of X points in the terrain.</param>
		/// <param name="length">The number of Z points in the terrain.</param>
		/// <param name="height">The height of the terrain.</param>
		/// <param name="texture">
		/// A <see cref="Bitmap"/> that specifies terrain's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, Bitmap heightMap, Bitmap texture)
		{
			// Checks run in the order width, length, height, then heightMap. The texture is not
			// checked.
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}
			return _AddTerrain(
				XTerrain.CreateTerrain(width, length, height, heightMap, texture));
		}

		/// <summary>
		/// Adds a terrain to the scene.
		/// </summary>
		/// <param name="width">The number of X points in the terrain.</param>
		/// <param name="length">The number of Z points in the terrain.</param>
		/// <param name="height">The height of the terrain.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// terrain's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XTerrain"/>.</returns>
		public XTerrain AddTerrain(
			[DefaultValue(100)] int width, [DefaultValue(100)] int length,
			[DefaultValue(200.0f)] float height, Bitmap heightMap, Texture texture)
		{
			// Same checks and order as above, with a Texture instead of a bitmap.
			if (width < 2)
			{
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			}
			if (length < 2)
			{
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			}
			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			}
			if (heightMap == null)
			{
				throw new ArgumentNullException("heightMap");
			}
			return _AddTerrain(
				XTerrain.CreateTerrain(width, length, height, heightMap, texture));
		}

		/// <summary>
		/// Adds some text to the scene using default values.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XTextMeshSprite AddText([DefaultValue("")] object text)
		{
			// Null becomes an empty string, so the ToString calls further on never see null.
			if (text == null)
				text = string.Empty;
			// Both deviation and extrusion are 0.1 here. The .5f DefaultValue attributes are
			// metadata only and do not change what is passed.
			return AddText(text, defaultFont, .1f, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific deviation value.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="deviation">The deviation.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, [DefaultValue(.5f)] float deviation)
		{
			if (text == null)
				text = string.Empty;
			// Extrusion is fixed at 0.1 and the deviation is the caller's.
			return AddText(text, defaultFont, deviation, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific deviation and extrusion values.
		/// </summary>
		/// <param name="extrusion">The extrusion.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, [DefaultValue(.5f)] float deviation, [DefaultValue(.5f)] float extrusion)
		{
			if (text == null)
				text = string.Empty;
			// Only the font and color come from the defaults.
			return AddText(text, defaultFont, deviation, extrusion, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific font.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, Font font)
		{
			if (text == null)
				text = string.Empty;
			// A null font passed here reaches the automatic AddText unchanged.
			return AddText(text, font, .1f, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific font.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, Font font, [DefaultValue(.5f)] float deviation)
		{
			if (text == null)
				text = string.Empty;
			// Extrusion is fixed at 0.1.
			return AddText(text, font, deviation, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific font.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, Font font, [DefaultValue(.5f)] float deviation, [DefaultValue(.5f)] float extrusion)
		{
			if (text == null)
				text = string.Empty;
			// Only the color comes from the defaults.
			return AddText(text, font, deviation, extrusion, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="color">The color.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Deviation and extrusion are both 0.1. The font is defaultFont, which is never null.
			return AddText(text, defaultFont, .1f, .1f, color);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="color">The color.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, [DefaultValue(.5f)] float deviation, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Extrusion is fixed at 0.1 with defaultFont.
			return AddText(text, defaultFont, deviation, .1f, color);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="color">The color.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, [DefaultValue(.5f)] float deviation, [DefaultValue(.5f)] float extrusion, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Only the font comes from the defaults.
			return AddText(text, defaultFont, deviation, extrusion, color);
		}
		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="color">The color.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, Font font, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Deviation and extrusion are both 0.1.
			return AddText(text, font, .1f, .1f, color);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="color">The color.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText([DefaultValue("")] object text, Font font, [DefaultValue(.5f)] float deviation, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Extrusion is fixed at 0.1.
			return AddText(text, font, deviation, .1f, color);
		}

		/// <summary>
		/// Gets or sets the position of current text.
		/// </summary>
		/// <value>The position of current text.</value>
		public Vector3 CurrentTextPosition
		{
			get { return currentTextPosition; }
			// Setting this moves the cursor. The next text added without coordinates starts here.
			set { currentTextPosition = value; }
		}

		/// <summary>
		/// Agrega un texto de manera automática a la escena.
		/// </summary>
		/// <param name="text">El texto a agregar.</param>
		/// <param name="color">El color aplicado al texto.</param>
		/// <param name="font">El font aplicado al texto.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XTextMeshSprite AddText([DefaultValue("")] object text, Font font, [DefaultValue(.5f)] float deviation,
			[DefaultValue(.5f)] float extrusion, Color color)
		{
			// This is the automatic text entry. It places the text at the cursor and also handles
			// a backspace ("\b") and a newline ("\r\n" or "\n"). A lone "\r" and any longer string
			// are added as ordinary text.
			if (text == null)
				text = string.Empty;

			// The text is compared by its string form, so only an argument whose ToString is
			// exactly "\b" or a newline gets special handling.
			string currentText = text.ToString();

			// A backspace trims the most recent non-empty text sprite by one character. Then, like
			// a newline, it still adds an empty text sprite at the cursor.
			if (currentText == "\b") // Borrar un caracter 
			{
				// Clearing currentText makes the final AddText add an empty sprite. An empty
				// sprite leaves the cursor where this branch put it.
				currentText = string.Empty;
				// The scan runs from the end of Sprites, so the text added most recently is
				// trimmed first. Non-text sprites and text sprites already emptied are skipped.
				for (int index = Sprites.Count - 1; index >= 0; index--)
				{
					// The `as` cast yields null for sprites of other kinds, so lines, shapes and
					// terrains between text sprites do not stop the scan.
					XTextMeshSprite textMeshLast = this[index] as XTextMeshSprite;
					if (textMeshLast != null)
					{
						// A sprite that still has two or more characters loses its last character
						// and stays in the scene.
						if (textMeshLast.Text.Length > 1)
						{
							textMeshLast.Text = textMeshLast.Text.Substring(0, textMeshLast.Text.Length - 1);
							// The cursor goes to the trimmed sprite's line and to the end of its
							// measured width. Unlike normal placement, no extra gap is added.
							currentTextPosition.Y = textMeshLast.Y;
							currentTextPosition.X = textMeshLast.X + textMeshLast.BoundingVolume.Size.X;
							// Only one character is removed per backspace, from one sprite.
							break;
						}
						else if (textMeshLast.Text.Length == 1)
						{
							// A single-character sprite is emptied, not removed from Sprites.
							textMeshLast.Text = string.Empty;
							// With the text gone, the cursor returns to where that sprite began.
							currentTextPosition.X = textMeshLast.X;
							currentTextPosition.Y = textMeshLast.Y;
							break;
						}
					}
				}
			}
			else if (currentText == Environment.NewLine || currentText == "\n")
			{
				// A newline starts again from the default X. Y keeps stepping down, and Z stays at
				// its current value.
				currentTextPosition.X = XPrimitiveSpriteContainer.DefaultTextPosition.X;
				// The newline itself is not added as text. An empty sprite is added at the new
				// cursor instead.
				currentText = string.Empty;
				// The step is one line height for this font. The font is passed as given here; the
				// fallback to defaultFont for null happens only in the positioned overload.
				currentTextPosition.Y -= XTextMesh.GetTextHeight(font);
			}
			// The cursor is read after any backspace or newline change, so the new sprite starts
			// at the updated position.
			XTextMeshSprite textMesh = AddText(CurrentTextPosition.X, CurrentTextPosition.Y, CurrentTextPosition.Z,
				currentText, font, deviation, extrusion, color); // Agregar texto

			return textMesh;
		}

		/// <summary>
		/// Adds some text to the scene using default values.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="text">The text.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text)
		{
			if (text == null)
				text = string.Empty;
			// Coordinates are given explicitly, but adding the sprite still moves the automatic
			// cursor to just past it.
			return AddText(x, y, z, text, defaultFont, .1f, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific deviation value.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="text">The text.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, [DefaultValue(.5f)] float deviation)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, with extrusion fixed at 0.1.
			return AddText(x, y, z, text, defaultFont, deviation, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific deviation and extrusion values.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="text">The text.</param>
		/// <param name="extrusion">The extrusion.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text,
			[DefaultValue(.5f)] float deviation, [DefaultValue(.5f)] float extrusion)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position. The font and color come from the defaults.
			return AddText(x, y, z, text, defaultFont, deviation, extrusion, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific font.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, Font font)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position. Deviation and extrusion are both 0.1.
			return AddText(x, y, z, text, font, .1f, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific font.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, Font font, [DefaultValue(.5f)] float deviation)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, with extrusion fixed at 0.1.
			return AddText(x, y, z, text, font, deviation, .1f, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific font.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="text">The text.</param>
		/// <param name="font">The font.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, Font font,
			[DefaultValue(.5f)] float deviation, [DefaultValue(.5f)] float extrusion)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, with defaultTextColor.
			return AddText(x, y, z, text, font, deviation, extrusion, defaultTextColor);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, defaultFont, and 0.1 for both deviation and extrusion.
			return AddText(x, y, z, text, defaultFont, .1f, .1f, color);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, [DefaultValue(.5f)] float deviation, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, with extrusion fixed at 0.1.
			return AddText(x, y, z, text, defaultFont, deviation, .1f, color);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(float x, float y, float z, [DefaultValue("")] object text, [DefaultValue(.5f)] float deviation, 
			[DefaultValue(.5f)] float extrusion, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, with defaultFont.
			return AddText(x, y, z, text, defaultFont, deviation, extrusion, color);
		}
		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, Font font, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, with 0.1 for both deviation and extrusion.
			return AddText(x, y, z, text, font, .1f, .1f, color);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(
			float x, float y, float z, [DefaultValue("")] object text, Font font, [DefaultValue(.5f)] float deviation, Color color)
		{
			if (text == null)
				text = string.Empty;
			// Explicit position, with extrusion fixed at 0.1.
			return AddText(x, y, z, text, font, deviation, .1f, color);
		}

		/// <summary>
		/// Adds some text to the scene using a specific color.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="color">The color.</param>
		/// <returns>Returns the new <see cref="XTextMeshSprite"/>.</returns>
		public XTextMeshSprite AddText(float x, float y, float z, [DefaultValue("")] object text, Font font, [DefaultValue(.5f)] float deviation,
			[DefaultValue(.5f)] float extrusion, Color color)
		{
			// Every text path ends here. This is the only method that builds a text mesh and moves
			// the cursor after placing text.
			if (text == null)
				text = string.Empty;
			// This is where a null font falls back to defaultFont. The DefaultFont setter keeps
			// that field non-null.
			if (font == null)
			{
				font = defaultFont;
			}
			// The material is always filled, whatever the other shapes do, because text is passed
			// fill true.
			XTextMeshSprite textMesh = new XTextMeshSprite(
				new XTextMesh(font, text.ToString(), deviation, extrusion,
				XMaterialSprite.GetSimpleMaterial(color, true, true)));
			// The texture mapping is built before the position is set. It depends only on the
			// mesh.
			textMesh.Mesh.CreateTextureMapping();
			// The position has to be set before the cursor is computed from it below.
			textMesh.Position = new Vector3(x, y, z);
			// Empty text leaves the cursor unchanged. That is what lets backspace and newline set
			// the cursor and then add an empty sprite without moving it again.
			if (textMesh.Text.Length != 0)
			{
				// The next text starts after this one's measured width plus a gap of a tenth of
				// the line height. Example: line height 20 and width 50 at X = 0 put the cursor at
				// X = 52.
				this.currentTextPosition = textMesh.Position + new Vector3(textMesh.BoundingVolume.Size.X + XTextMesh.GetTextHeight(font) / 10, 0, 0);
				int count = 0;
				int index;
				// This finds the last character that is not a space. It ends at -1 when the text
				// is all spaces.
				for (index = textMesh.Text.Length - 1; index >= 0; index--)
				{
					if (textMesh.Text[index] != ' ')
					{
						break;
					}
				}
				// Example: "ab  " ends the loop at index 1, so count = 4 - 1 - 1 = 2. For all
				// spaces, count is the full length.
				count += textMesh.Text.Length - index - 1;
				if (count != 0)
				{
					// Each trailing space adds a fifth of the line height on top of the measured
					// width. Example: line height 20 and 2 trailing spaces add 8.
					this.currentTextPosition.X += count * XTextMesh.GetTextHeight(font) / 5;
				}
			}
			// The sprite is registered after the cursor update. Backspace later finds it by
			// scanning Sprites from the end.
			Sprites.Add(textMesh);
			return textMesh;
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			params float[] points)
		{
			// Outline in defaultColor. The height and bevel DefaultValue attributes are metadata
			// only.
			return AddPolygon(x, y, z, height, bevelX, bevelZ, defaultColor, false, points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Texture texture,
			params float[] points)
		{
			// The raw floats go to XPolygonMesh as they are. They are not paired through
			// _CreateVectors, so no odd-count padding or empty check happens here.
			XMeshSprite shape = new XMeshSprite(new XPolygonMesh(
				height, bevelX, bevelZ,
				XMaterial.CreateTextureMaterial(texture), points));
			// Culling is switched off on the mesh's material for textured polygons.
			shape.Mesh.Material.CullMode = XMaterialCullMode.None;

			// The position is applied to the sprite, not to the outline points.
			shape.Position = new Vector3(x, y, z);

			Sprites.Add(shape);
			return shape;
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that represents
		/// the new object's texture.
		/// </param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Bitmap bitmap,
			params float[] points)
		{
			// A null bitmap yields a null texture. Otherwise a new Texture is built on each call.
			return AddPolygon(x, y, z, height, bevelX, bevelZ,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap), points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			string fileName,
			params float[] points)
		{
			// Each call loads a new texture from the file.
			return AddPolygon(x, y, z, height, bevelX, bevelZ,
				XSpace.CreateTexture(fileName), points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			bool fill,
			params float[] points)
		{
			// defaultColor, with the fill choice passed through.
			return AddPolygon(x, y, z, height, bevelX, bevelZ, defaultColor, fill, points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Color color,
			params float[] points)
		{
			// Outline in the given color.
			return AddPolygon(x, y, z, height, bevelX, bevelZ, color, false, points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <param name="points">Float list of 2D coordinates</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Color color, bool fill,
			params float[] points)
		{
			// The fill choice goes into the material, and it is also used below to pick wireframe.
			XMeshSprite shape = new XMeshSprite(new XPolygonMesh(
				height, bevelX, bevelZ,
				XMaterialSprite.GetSimpleMaterial(color, fill, true), points));
			// Unfilled polygons are drawn as wireframe through the sprite's render mode.
			if (!fill)
			{
				shape.RenderDetail = FillMode.WireFrame;
			}
			// Culling is switched off here for both filled and wireframe polygons.
			shape.Material.CullMode = XMaterialCullMode.None;

			shape.Position = new Vector3(x, y, z);

			Sprites.Add(shape);
			return shape;
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			ICollection points)
		{
			// The collection goes to XPolygonMesh directly. It does not go through _CreateVectors.
			return AddPolygon(x, y, z, height, bevelX, bevelZ, defaultColor, false, points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Texture texture, ICollection points)
		{
			// Same build as the float-array textured overload, with the collection passed through.
			XMeshSprite shape = new XMeshSprite(new XPolygonMesh(
				height, bevelX, bevelZ,
				XMaterial.CreateTextureMaterial(texture), points));
			// Culling is switched off on the mesh's material after construction.
			shape.Mesh.Material.CullMode = XMaterialCullMode.None;
			shape.Position = new Vector3(x, y, z);

			Sprites.Add(shape);
			return shape;
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that represents
		/// the new object's texture.
		/// </param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Bitmap bitmap,
			ICollection points)
		{
			// A null bitmap yields a null texture for the polygon.
			return AddPolygon(x, y, z, height, bevelX, bevelZ,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap), points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			string fileName,
			ICollection points)
		{
			// Each call loads a new texture from the file.
			return AddPolygon(x, y, z, height, bevelX, bevelZ,
				XSpace.CreateTexture(fileName), points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			bool fill,
			ICollection points)
		{
			// defaultColor, with the fill choice passed through.
			return AddPolygon(x, y, z, height, bevelX, bevelZ, defaultColor, fill, points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Color color,
			ICollection points)
		{
			// Outline in the given color.
			return AddPolygon(x, y, z, height, bevelX, bevelZ, color, false, points);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="height">The height of the new object.</param>
		/// <param name="bevelX">The X value of the bevel of the new object.</param>
		/// <param name="bevelZ">The Z value of the bevel of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <param name="points">
		/// A <see cref="ICollection"/> of points.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float height, [DefaultValue(0)] float bevelX, [DefaultValue(0)] float bevelZ,
			Color color, bool fill,
			ICollection points)
		{
			// The collection goes to XPolygonMesh unchanged. Fill drives both the material and the
			// wireframe switch below.
			XMeshSprite shape = new XMeshSprite(new XPolygonMesh(
				height, bevelX, bevelZ,
				XMaterialSprite.GetSimpleMaterial(color, fill, true), points));
			if (!fill)
			{
				shape.RenderDetail = FillMode.WireFrame;
			}
			// Culling is off whether or not the polygon is filled.
			shape.Material.CullMode = XMaterialCullMode.None;
			shape.Position = new Vector3(x, y, z);

			Sprites.Add(shape);
			return shape;
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="length">The length of the diagonal of a side.</param>
		/// <param name="sides">The number of sides of the new object.</param>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float length, [DefaultValue(10)] int sides)
		{
			// Regular polygon from a side length and side count, as an outline in defaultColor. No
			// range check is made on sides.
			return AddPolygon(x, y, z, length, sides, defaultColor, false);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="length">The length of the diagonal of a side.</param>
		/// <param name="sides">The number of sides of the new object.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float length, [DefaultValue(10)] int sides,
			Texture texture)
		{
			// The regular-polygon constructor takes only length, sides and material. Texture
			// coordinates are generated right after it.
			XMeshSprite shape = new XMeshSprite(new XPolygonMesh(
				length, sides, XMaterial.CreateTextureMaterial(texture)));
			// The mapping is built before culling is changed and before positioning. Neither of
			// those affects it.
			shape.Mesh.CreateTextureMapping();
			shape.Mesh.Material.CullMode = XMaterialCullMode.None;

			shape.Position = new Vector3(x, y, z);

			Sprites.Add(shape);
			return shape;
		}
		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="length">The length of the diagonal of a side.</param>
		/// <param name="sides">The number of sides of the new object.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float length, [DefaultValue(10)] int sides,
			Bitmap bitmap)
		{
			// A null bitmap yields a null texture for the regular polygon.
			return AddPolygon(x, y, z, length, sides,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}
		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="length">The length of the diagonal of a side.</param>
		/// <param name="sides">The number of sides of the new object.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float length, [DefaultValue(10)] int sides,
			string fileName)
		{
			// Each call loads a new texture from the file.
			return AddPolygon(x, y, z, length, sides,
				XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="length">The length of the diagonal of a side.</param>
		/// <param name="sides">The number of sides of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float length, [DefaultValue(10)] int sides,
			bool fill)
		{
			// defaultColor, with the fill choice passed through.
			return AddPolygon(x, y, z, length, sides, defaultColor, fill);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="length">The length of the diagonal of a side.</param>
		/// <param name="sides">The number of sides of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float length, [DefaultValue(10)] int sides,
			Color color)
		{
			// Outline in the given color.
			return AddPolygon(x, y, z, length, sides, color, false);
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="length">The length of the diagonal of a side.</param>
		/// <param name="sides">The number of sides of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddPolygon(
			float x, float y, float z, [DefaultValue(1f)] float length, [DefaultValue(10)] int sides,
			Color color, bool fill)
		{
			// This colored regular polygon does not change culling, unlike the textured one and
			// the point-list polygons.
			XMeshSprite shape = new XMeshSprite(new XPolygonMesh(
				length, sides, XMaterialSprite.GetSimpleMaterial(color, fill, true)));
			// Unfilled means drawn as wireframe.
			if (!fill)
			{
				shape.RenderDetail = FillMode.WireFrame;
			}

			shape.Position = new Vector3(x, y, z);

			Sprites.Add(shape);
			return shape;
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of vertices that represents the vertices of the polygon.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XPathSprite"/>.</returns>
		public XPathSprite AddPolygon(Vector3[] vertices, Color color)
		{
			// A path through the given vertices, with no mesh, fill or culling settings. The
			// caller's array is passed on without being copied.
			XPathSprite path = new XPathSprite(vertices, color);
			Sprites.Add(path);
			return path;
		}

		/// <summary>
		/// Adds a polygonal object to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of vertices that represents the vertices of the polygon.
		/// </param>
		/// <returns>Returns the new <see cref="XPathSprite"/>.</returns>
		public XPathSprite AddPolygon(Vector3[] vertices)
		{
			// Uses the DefaultColor property, which returns the same field as defaultColor.
			return AddPolygon(vertices, DefaultColor);
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			string fileName)
		{
			// The slice and stack counts come from the radius, through the Texture overload.
			return AddSphere(x, y, z, radius, XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Bitmap bitmap)
		{
			// A null bitmap yields a null texture for the sphere.
			return AddSphere(x, y, z, radius,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Texture texture)
		{
			// Slices and stacks both come from _GetSlices, so they are always equal. Example:
			// radius 0.5 gives 15 of each.
			XMeshSprite sphere = new XMeshSprite(new XSphereMesh(
				radius, _GetSlices(radius), _GetStacks(radius), (float)Math.PI * 2,
				XMaterial.CreateTextureMaterial(texture)));

			// Culling is switched off for the textured sphere.
			sphere.Mesh.Material.CullMode = XMaterialCullMode.None;

			// The sphere is built in its own space and moved by Position.
			sphere.Position = new Vector3(x, y, z);
			Sprites.Add(sphere);
			return sphere;
		}

		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius)
		{
			// Counts come from the radius, as an outline in defaultColor.
			return AddSphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), defaultColor, false);
		}

		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius, bool fill)
		{
			// Counts come from the radius, with the fill choice.
			return AddSphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), defaultColor, fill);
		}
		
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Color color)
		{
			// Counts come from the radius, as an outline in the given color.
			return AddSphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), color, false);
		}
        /// <summary>
        /// Counts come from the radius, with both the color and fill choice.
        /// </summary>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Color color, bool fill)
		{
			return AddSphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), color, fill);
		}

		/// <include file="Sphere.xml" path='Docs/Member[@name="GetStacks(float)"]/*' />
		private int _GetStacks(float radius)
		{
			// Stacks always equal slices for the automatic sphere and hemisphere.
			return _GetSlices(radius);
		}

		/// <include file="Sphere.xml" path='Docs/Member[@name="GetSlices(float)"]/*' />
		private int _GetSlices(float radius)
		{
			// This starts from 16 * log10(radius), cut toward zero. Radius 0.5 gives -4, radius 10
			// gives 16, radius 1000 gives 48.
			int slices = (int)(16 * Math.Log10(radius));

			// The steps run in order, each on the result of the one before. Example for radius 10:
			// 16 becomes 17, then 22, then 44.
			if (slices < 50)
				slices = (int)(slices * 1.1);
			// Values still under 35 after the first step are raised again. Example: 17 becomes 22.
			if (slices < 35)
				slices = (int)(slices * 1.3);
			// Values still under 25 are doubled. Example: 22 becomes 44.
			if (slices < 25)
				slices *= 2;
			// The floor is 15. Every radius up to 2, and any result that is still small or
			// negative, ends here.
			if (slices < 15)
				slices = 15;

			// Sample results: radius 0.5 gives 15, radius 10 gives 44, radius 100 gives 35, radius
			// 1000 gives 52.
			return slices;
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			string fileName)
		{
			// Explicit counts, with the texture loaded from the file.
			return AddSphere(x, y, z, radius, slices, stacks,
				XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Bitmap bitmap)
		{
			// Explicit counts. A null bitmap yields a null texture.
			return AddSphere(x, y, z, radius, slices, stacks,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Texture texture)
		{
			// Explicit slices and stacks with a full 2 * PI sweep. No range check is made here.
			XMeshSprite sphere = new XMeshSprite(new XSphereMesh(
				radius, slices, stacks, (float)Math.PI * 2,
				XMaterial.CreateTextureMaterial(texture)));

			// Culling is switched off for the textured sphere.
			sphere.Mesh.Material.CullMode = XMaterialCullMode.None;

			sphere.Position = new Vector3(x, y, z);
			Sprites.Add(sphere);
			return sphere;
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks)
		{
			// Explicit counts, as an outline in defaultColor.
			return AddSphere(x, y, z, radius, slices, stacks, defaultColor, false);
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			bool fill)
		{
			// Explicit counts, with defaultColor and the fill choice.
			return AddSphere(x, y, z, radius, slices, stacks, defaultColor, fill);
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Color color)
		{
			// Explicit counts, as an outline in the given color.
			return AddSphere(x, y, z, radius, slices, stacks, color, false);
		}

		/// <summary>
		/// Adds a sphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddSphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Color color, bool fill)
		{
			// Full 2 * PI sweep. Fill drives both the material and the wireframe switch below.
			XMeshSprite sphere = new XMeshSprite(new XSphereMesh(
				radius, slices, stacks, (float)Math.PI * 2,
				XMaterialSprite.GetSimpleMaterial(color, fill, true)));
			// Unfilled spheres are drawn as wireframe. Culling is left unchanged for colored
			// spheres.
			if (!fill)
			{
				sphere.RenderDetail = FillMode.WireFrame;
			}

			// The sphere's center is placed by Position after construction.
			sphere.Position = new Vector3(x, y, z);

			Sprites.Add(sphere);
			return sphere;
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			string fileName)
		{
			// The counts come from the radius, with the texture loaded from the file.
			return AddHemisphere(x, y, z, radius, XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Bitmap bitmap)
		{
			// A null bitmap yields a null texture for the hemisphere.
			return AddHemisphere(x, y, z, radius,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Texture texture)
		{
			// Slices and stacks come from the same radius rule as the sphere, so they are equal.
			XMeshSprite hemisphere = new XMeshSprite(new XHemisphereMesh(
				radius, _GetSlices(radius), _GetStacks(radius), (float)Math.PI * 2,
				XMaterial.CreateTextureMaterial(texture)));

			// Culling is switched off for the textured hemisphere.
			hemisphere.Mesh.Material.CullMode = XMaterialCullMode.None;

			hemisphere.Position = new Vector3(x, y, z);
			Sprites.Add(hemisphere);
			return hemisphere;
		}

		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius)
		{
			// Counts come from the radius, as an outline in defaultColor.
			return AddHemisphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), defaultColor, false);
		}
		
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius, bool fill)
		{
			// Counts come from the radius, with the fill choice.
			return AddHemisphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), defaultColor, fill);
		}

		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Color color)
		{
			// Counts come from the radius, as an outline in the given color.
			return AddHemisphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), color, false);
		}

        /// <summary>
        /// Counts come from the radius, with both the color and fill choice.
        /// </summary>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			Color color, bool fill)
		{
			return AddHemisphere(x, y, z, radius, _GetSlices(radius), _GetStacks(radius), color, fill);
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			string fileName)
		{
			// Explicit counts, with the texture loaded from the file.
			return AddHemisphere(x, y, z, radius, slices, stacks,
				XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Bitmap bitmap)
		{
			// Explicit counts. A null bitmap yields a null texture.
			return AddHemisphere(x, y, z, radius, slices, stacks,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Texture texture)
		{
			// Explicit counts with a full 2 * PI sweep.
			XMeshSprite hemisphere = new XMeshSprite(new XHemisphereMesh(
				radius, slices, stacks, (float)Math.PI * 2,
				XMaterial.CreateTextureMaterial(texture)));

			// Culling is switched off for the textured hemisphere.
			hemisphere.Mesh.Material.CullMode = XMaterialCullMode.None;

			hemisphere.Position = new Vector3(x, y, z);
			Sprites.Add(hemisphere);
			return hemisphere;
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks)
		{
			// Explicit counts, as an outline in defaultColor.
			return AddHemisphere(x, y, z, radius, slices, stacks, defaultColor, false);
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			bool fill)
		{
			// Explicit counts, with defaultColor and the fill choice.
			return AddHemisphere(x, y, z, radius, slices, stacks, defaultColor, fill);
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Color color)
		{
			// Explicit counts, as an outline in the given color.
			return AddHemisphere(x, y, z, radius, slices, stacks, color, false);
		}

		/// <summary>
		/// Adds a hemisphere to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="radius">The radius of the new object.</param>
		/// <param name="slices">
		/// The number of subdivisions around the Y axis of the new object.
		/// </param>
		/// <param name="stacks">
		/// The number of subdivisions along the X axis of the new object.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddHemisphere(
			float x, float y, float z, [DefaultValue(.5f)] float radius,
			[DefaultValue(10)] int slices, [DefaultValue(10)] int stacks,
			Color color, bool fill)
		{
			// Fill drives both the material and the wireframe switch below.
			XMeshSprite hemisphere = new XMeshSprite(new XHemisphereMesh(
				radius, slices, stacks, (float)Math.PI * 2,
				XMaterialSprite.GetSimpleMaterial(color, fill, true)));
			// Unfilled hemispheres are drawn as wireframe.
			if (!fill)
			{
				hemisphere.RenderDetail = FillMode.WireFrame;
			}

			hemisphere.Position = new Vector3(x, y, z);

			Sprites.Add(hemisphere);
			return hemisphere;
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z,
			string fileName)
		{
			// A unit box, with the texture loaded from the file.
			return AddBox(x, y, z, XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z,
			Bitmap bitmap)
		{
			// A unit box. A null bitmap yields a null texture.
			return AddBox(x, y, z,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z,
			Texture texture)
		{
			// The box defaults to 1 by 1 by 1 with its corner at x, y, z.
			return AddBox(x, y, z, 1.0f, 1.0f, 1.0f, texture);
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z)
		{
			// A unit box outline in defaultColor. It is built from lines, not a mesh.
			return AddBox(x, y, z, 1, 1, 1, defaultColor, false);
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z,
			bool fill)
		{
			// A unit box in defaultColor. Fill picks between a mesh and a line box.
			return AddBox(x, y, z, 1, 1, 1, defaultColor, fill);
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z,
			Color color)
		{
			// A unit box outline in the given color.
			return AddBox(x, y, z, 1, 1, 1, color, false);
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMaterialSprite AddBox(
			float x, float y, float z,
			Color color, bool fill)
		{
			// A unit box with the given color and fill choice.
			return AddBox(x, y, z, 1, 1, 1, color, fill);
		}

		public XMaterialSprite AddBox(
			float x, float y, float z, [DefaultValue(1.0f)] float width,
			[DefaultValue(1.0f)] float height, [DefaultValue(1.0f)] float depth,
			string fileName)
		{
			// The texture is loaded from the file. Negative sizes are handled by the Texture
			// overload.
			return AddBox(x, y, z, width, height, depth, XSpace.CreateTexture(fileName));
		}

		public XMaterialSprite AddBox(
			float x, float y, float z, [DefaultValue(1.0f)] float width,
			[DefaultValue(1.0f)] float height, [DefaultValue(1.0f)] float depth,
			Bitmap bitmap)
		{
			// A null bitmap yields a null texture. Negative sizes are handled by the Texture
			// overload.
			return AddBox(x, y, z, width, height, depth,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="width">
		/// Size of the box along the horizontal axis.
		/// </param>
		/// <param name="height">
		/// Size of the box along the vertical axis.
		/// </param>
		/// <param name="depth">
		/// Size of the box along a line in perspective, toward or receding from the viewer.
		/// </param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z, [DefaultValue(1.0f)] float width,
			[DefaultValue(1.0f)] float height, [DefaultValue(1.0f)] float depth,
			Texture texture)
		{
			// A negative size is turned positive and the corner is moved back by the same amount,
			// so the box covers the same space. Example: x = 5 and width = -2 become x = 3 and
			// width = 2.
			if (width < 0)
			{
				x = x + width;
				width = -width;
			}
			// Same rule on Y. y = 1 and height = -3 become y = -2 and height = 3.
			if (height < 0)
			{
				y = y + height;
				height = -height;
			}
			// Same rule on Z.
			if (depth < 0)
			{
				z = z + depth;
				depth = -depth;
			}
			// The mesh gets only positive sizes. Its placement is carried by Position below.
			XMeshSprite box = new XMeshSprite(new XBoxMesh(
				width, height, depth, XMaterial.CreateTextureMaterial(texture)));
			// The texture mapping is built from the normalized mesh before culling and position
			// are set.
			box.Mesh.CreateTextureMapping();
			// Culling is switched off for the textured box.
			box.Mesh.Material.CullMode = XMaterialCullMode.None;

			// This uses the shifted corner from the sign checks above.
			box.Position = new Vector3(x, y, z);

			Sprites.Add(box);
			return box;
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="width">
		/// Size of the box along the horizontal axis.
		/// </param>
		/// <param name="height">
		/// Size of the box along the vertical axis.
		/// </param>
		/// <param name="depth">
		/// Size of the box along a line in perspective, toward or receding from the viewer.
		/// </param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z, [DefaultValue(1.0f)] float width,
			[DefaultValue(1.0f)] float height, [DefaultValue(1.0f)] float depth)
		{
			// Outline in defaultColor.
			return AddBox(x, y, z, width, height, depth, defaultColor, false);
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="width">
		/// Size of the box along the horizontal axis.
		/// </param>
		/// <param name="height">
		/// Size of the box along the vertical axis.
		/// </param>
		/// <param name="depth">
		/// Size of the box along a line in perspective, toward or receding from the viewer.
		/// </param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z, [DefaultValue(1.0f)] float width,
			[DefaultValue(1.0f)] float height, [DefaultValue(1.0f)] float depth,
			bool fill)
		{
			// defaultColor, with the fill choice passed through.
			return AddBox(x, y, z, width, height, depth, defaultColor, fill);
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="width">
		/// Size of the box along the horizontal axis.
		/// </param>
		/// <param name="height">
		/// Size of the box along the vertical axis.
		/// </param>
		/// <param name="depth">
		/// Size of the box along a line in perspective, toward or receding from the viewer.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
		public XMaterialSprite AddBox(
			float x, float y, float z, [DefaultValue(1.0f)] float width,
			[DefaultValue(1.0f)] float height, [DefaultValue(1.0f)] float depth,
			Color color)
		{
			// Outline in the given color.
			return AddBox(x, y, z, width, height, depth, color, false);
		}

		/// <summary>
		/// Adds a box to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="width">
		/// Size of the box along the horizontal axis.
		/// </param>
		/// <param name="height">
		/// Size of the box along the vertical axis.
		/// </param>
		/// <param name="depth">
		/// Size of the box along a line in perspective, toward or receding from the viewer.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMaterialSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMaterialSprite AddBox(
			float x, float y, float z, [DefaultValue(1.0f)] float width,
			[DefaultValue(1.0f)] float height, [DefaultValue(1.0f)] float depth,
			Color color, bool fill)
		{
			XMaterialSprite box;
			// Only the filled branch normalizes negative sizes. The line box takes width, height
			// and depth with their signs.
			if (fill)
			{
				// Same rule as the textured box. A negative size moves the corner and becomes
				// positive.
				if (width < 0)
				{
					x = x + width;
					width = -width;
				}
				if (height < 0)
				{
					y = y + height;
					height = -height;
				}
				if (depth < 0)
				{
					z = z + depth;
					depth = -depth;
				}
				// The filled box is a mesh with a simple material, fill passed through.
				XMeshSprite sprite = new XMeshSprite(new XBoxMesh(
					width, height, depth,
					XMaterialSprite.GetSimpleMaterial(color, fill, true)));
				if (!fill)
				{
					sprite.RenderDetail = FillMode.WireFrame;
				}
				// This position holds the normalized corner. The common assignment below sets the
				// same value again.
				sprite.Position = new Vector3(x, y, z);
				box = sprite;
			}
			else
			{
				// These are the eight corners in local space: the bottom ring at Y = 0 first, then
				// the top ring at Y = height. The order within each ring is (0,0), (w,0), (w,d),
				// (0,d) in X and Z. Negative sizes just give corners on the negative side.
				Vector3[] vertices = 
				{
					new Vector3(0, 0, 0), new Vector3(width, 0, 0),
					new Vector3(width, 0, depth), new Vector3(0, 0, depth),
					new Vector3(0, height, 0), new Vector3(width, height, 0),
					new Vector3(width, height, depth), new Vector3(0, height, depth)
				};
				// The outline box is drawn from lines through these eight corners, so fill false
				// never makes a mesh.
				box = new XLineBoxSprite(vertices, color);
			}
			// This applies to both branches. The corners and mesh are in local space, and x, y, z
			// place the box's corner.
			box.Position = new Vector3(x, y, z);
			this.Sprites.Add(box);
			return box;
		}

		/// <summary>
		/// Adds a torus to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="innerRadius">
		/// Inner radius of the torus.
		/// </param>
		/// <param name="outerRadius">
		/// Outer radius of the torus.
		/// </param>
		/// <param name="sides">
		/// Number of sides for each ring.
		/// </param>
		/// <param name="rings">
		/// Number of rings for the object.
		/// </param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddTorus(
			float x, float y, float z, [DefaultValue(.5f)] float innerRadius,
			[DefaultValue(1.0f)] float outerRadius, [DefaultValue(10)] int sides, [DefaultValue(10)] int rings,
			Texture texture)
		{
			// Full 2 * PI sweep for the textured torus. No range check is made on the radii, sides
			// or rings.
			XMeshSprite torus = new XMeshSprite(new XTorusMesh(
				innerRadius, outerRadius, sides, rings, (float)Math.PI * 2,
				XMaterial.CreateTextureMaterial(texture)));

			torus.Position = new Vector3(x, y, z);
			// Culling is switched off after construction, as for every textured shape.
			torus.Mesh.Material.CullMode = XMaterialCullMode.None;

			Sprites.Add(torus);
			return torus;
		}

		/// <summary>
		/// Adds a torus to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="innerRadius">
		/// Inner radius of the torus.
		/// </param>
		/// <param name="outerRadius">
		/// Outer radius of the torus.
		/// </param>
		/// <param name="sides">
		/// Number of sides for each ring.
		/// </param>
		/// <param name="rings">
		/// Number of rings for the object.
		/// </param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddTorus(
			float x, float y, float z, [DefaultValue(.5f)] float innerRadius,
			[DefaultValue(1.0f)] float outerRadius, [DefaultValue(10)] int sides, [DefaultValue(10)] int rings,
			Bitmap bitmap)
		{
			// A null bitmap yields a null texture for the torus.
			return AddTorus(x, y, z, innerRadius, outerRadius, sides, rings,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a torus to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="innerRadius">
		/// Inner radius of the torus.
		/// </param>
		/// <param name="outerRadius">
		/// Outer radius of the torus.
		/// </param>
		/// <param name="sides">
		/// Number of sides for each ring.
		/// </param>
		/// <param name="rings">
		/// Number of rings for the object.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddTorus(
			float x, float y, float z, [DefaultValue(.5f)] float innerRadius,
			[DefaultValue(1.0f)] float outerRadius, [DefaultValue(10)] int sides, [DefaultValue(10)] int rings)
		{
			// Outline in defaultColor.
			return AddTorus(x, y, z, innerRadius, outerRadius, sides, rings, defaultColor, false);
		}

		/// <summary>
		/// Adds a torus to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="innerRadius">
		/// Inner radius of the torus.
		/// </param>
		/// <param name="outerRadius">
		/// Outer radius of the torus.
		/// </param>
		/// <param name="sides">
		/// Number of sides for each ring.
		/// </param>
		/// <param name="rings">
		/// Number of rings for the object.
		/// </param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddTorus(
			float x, float y, float z, [DefaultValue(.5f)] float innerRadius,
			[DefaultValue(1.0f)] float outerRadius, [DefaultValue(10)] int sides, [DefaultValue(10)] int rings,
			bool fill)
		{
			// defaultColor, with the fill choice passed through.
			return AddTorus(x, y, z, innerRadius, outerRadius, sides, rings, defaultColor, fill);
		}

		/// <summary>
		/// Adds a torus to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="innerRadius">
		/// Inner radius of the torus.
		/// </param>
		/// <param name="outerRadius">
		/// Outer radius of the torus.
		/// </param>
		/// <param name="sides">
		/// Number of sides for each ring.
		/// </param>
		/// <param name="rings">
		/// Number of rings for the object.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddTorus(
			float x, float y, float z, [DefaultValue(.5f)] float innerRadius,
			[DefaultValue(1.0f)] float outerRadius, [DefaultValue(10)] int sides, [DefaultValue(10)] int rings,
			Color color)
		{
			// Outline in the given color.
			return AddTorus(x, y, z, innerRadius, outerRadius, sides, rings, color, false);
		}

		/// <summary>
		/// Adds a torus to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z coordinate of the new object.</param>
		/// <param name="innerRadius">
		/// Inner radius of the torus.
		/// </param>
		/// <param name="outerRadius">
		/// Outer radius of the torus.
		/// </param>
		/// <param name="sides">
		/// Number of sides for each ring.
		/// </param>
		/// <param name="rings">
		/// Number of rings for the object.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddTorus(
			float x, float y, float z, [DefaultValue(.5f)] float innerRadius,
			[DefaultValue(1.0f)] float outerRadius, [DefaultValue(10)] int sides, [DefaultValue(10)] int rings,
			Color color, bool fill)
		{
			// Fill drives both the material and the wireframe switch below.
			XMeshSprite torus = new XMeshSprite(new XTorusMesh(
				innerRadius, outerRadius, sides, rings, (float)Math.PI * 2,
				XMaterialSprite.GetSimpleMaterial(color, fill, true)));
			// Unfilled tori are drawn as wireframe. Culling is left unchanged for colored tori.
			if (!fill)
			{
				torus.RenderDetail = FillMode.WireFrame;
			}

			torus.Position = new Vector3(x, y, z);

			Sprites.Add(torus);
			return torus;
		}

		/// <summary>
		/// Adds a cylinder to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z cordinate of the new object.</param>
		/// <param name="radius1">
		/// Radius at the negative end of the cylinder.
		/// </param>
		/// <param name="radius2">
		/// Radius at the positive end of the cylinder.
		/// </param>
		/// <param name="length">
		/// Length of the cylinder along the z-axis.
		/// </param>
		/// <param name="stacks">
		/// Number of subdivisions.
		/// </param>
		/// <param name="texture">
		/// A <see cref="Microsoft.DirectX.Direct3D.Texture"/> object that represents
		/// the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCylinder(
			float x, float y, float z, [DefaultValue(.5f)] float radius1,
			[DefaultValue(.5f)] float radius2, [DefaultValue(1.0f)] float length, [DefaultValue(10)] int stacks,
			Texture texture)
		{
			// radius1 and radius2 may differ, and the value is passed unchanged. stacks is not
			// range-checked.
			XMeshSprite cylinder = new XMeshSprite(new XCylinderMesh(
				radius1, radius2, length, stacks, (float)Math.PI * 2,
				XMaterial.CreateTextureMaterial(texture)));

			cylinder.Position = new Vector3(x, y, z);
			// Culling is switched off for the textured cylinder.
			cylinder.Mesh.Material.CullMode = XMaterialCullMode.None;

			Sprites.Add(cylinder);
			return cylinder;
		}

		/// <summary>
		/// Adds a cylinder to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z cordinate of the new object.</param>
		/// <param name="radius1">
		/// Radius at the negative end of the cylinder.
		/// </param>
		/// <param name="radius2">
		/// Radius at the positive end of the cylinder.
		/// </param>
		/// <param name="length">
		/// Length of the cylinder along the z-axis.
		/// </param>
		/// <param name="stacks">
		/// Number of subdivisions.
		/// </param>
		/// <param name="bitmap">
		/// A <see cref="Bitmap"/> that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCylinder(
			float x, float y, float z, [DefaultValue(.5f)] float radius1,
			[DefaultValue(.5f)] float radius2, [DefaultValue(1.0f)] float length, [DefaultValue(10)] int stacks,
			Bitmap bitmap)
		{
			// A null bitmap yields a null texture for the cylinder.
			return AddCylinder(x, y, z, radius1, radius2, length, stacks,
				(bitmap == null) ? null : XSpace.CreateTexture(bitmap));
		}

		/// <summary>
		/// Adds a cylinder to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z cordinate of the new object.</param>
		/// <param name="radius1">
		/// Radius at the negative end of the cylinder.
		/// </param>
		/// <param name="radius2">
		/// Radius at the positive end of the cylinder.
		/// </param>
		/// <param name="length">
		/// Length of the cylinder along the z-axis.
		/// </param>
		/// <param name="stacks">
		/// Number of subdivisions.
		/// </param>
		/// <param name="fileName">
		/// The name of the texture file that specifies the new object's texture.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCylinder(
			float x, float y, float z, [DefaultValue(.5f)] float radius1,
			[DefaultValue(.5f)] float radius2, [DefaultValue(1.0f)] float length, [DefaultValue(10)] int stacks,
			string fileName)
		{
			// Each call loads a new texture from the file.
			return AddCylinder(x, y, z, radius1, radius2, length, stacks,
				XSpace.CreateTexture(fileName));
		}

		/// <summary>
		/// Adds a cylinder to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z cordinate of the new object.</param>
		/// <param name="radius1">
		/// Radius at the negative end of the cylinder.
		/// </param>
		/// <param name="radius2">
		/// Radius at the positive end of the cylinder.
		/// </param>
		/// <param name="length">
		/// Length of the cylinder along the z-axis.
		/// </param>
		/// <param name="stacks">
		/// Number of subdivisions.
		/// </param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCylinder(
			float x, float y, float z, [DefaultValue(.5f)] float radius1,
			[DefaultValue(.5f)] float radius2, [DefaultValue(1.0f)] float length, [DefaultValue(10)] int stacks)
		{
			// Outline in defaultColor.
			return AddCylinder(x, y, z, radius1, radius2, length, stacks, defaultColor, false);
		}

		/// <summary>
		/// Adds a cylinder to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z cordinate of the new object.</param>
		/// <param name="radius1">
		/// Radius at the negative end of the cylinder.
		/// </param>
		/// <param name="radius2">
		/// Radius at the positive end of the cylinder.
		/// </param>
		/// <param name="length">
		/// Length of the cylinder along the z-axis.
		/// </param>
		/// <param name="stacks">
		/// Number of subdivisions.
		/// </param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCylinder(
			float x, float y, float z, [DefaultValue(.5f)] float radius1,
			[DefaultValue(.5f)] float radius2, [DefaultValue(1.0f)] float length, [DefaultValue(10)] int stacks,
			bool fill)
		{
			// defaultColor, with the fill choice passed through.
			return AddCylinder(x, y, z, radius1, radius2, length, stacks, defaultColor, fill);
		}

		/// <summary>
		/// Adds a cylinder to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z cordinate of the new object.</param>
		/// <param name="radius1">
		/// Radius at the negative end of the cylinder.
		/// </param>
		/// <param name="radius2">
		/// Radius at the positive end of the cylinder.
		/// </param>
		/// <param name="length">
		/// Length of the cylinder along the z-axis.
		/// </param>
		/// <param name="stacks">
		/// Number of subdivisions.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
		public XMeshSprite AddCylinder(
			float x, float y, float z, [DefaultValue(.5f)] float radius1,
			[DefaultValue(.5f)] float radius2, [DefaultValue(1.0f)] float length, [DefaultValue(10)] int stacks,
			Color color)
		{
			// Outline in the given color.
			return AddCylinder(x, y, z, radius1, radius2, length, stacks, color, false);
		}

		/// <summary>
		/// Adds a cylinder to the scene.
		/// </summary>
		/// <param name="x">The X coordinate of the new object.</param>
		/// <param name="y">The Y coordinate of the new object.</param>
		/// <param name="z">The Z cordinate of the new object.</param>
		/// <param name="radius1">
		/// Radius at the negative end of the cylinder.
		/// </param>
		/// <param name="radius2">
		/// Radius at the positive end of the cylinder.
		/// </param>
		/// <param name="length">
		/// Length of the cylinder along the z-axis.
		/// </param>
		/// <param name="stacks">
		/// Number of subdivisions.
		/// </param>
		/// <param name="color">The color of the new object.</param>
		/// <param name="fill">Whether or not to fill the new object.</param>
		/// <returns>Returns the new <see cref="XMeshSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XMeshSprite AddCylinder(
			float x, float y, float z, [DefaultValue(.5f)] float radius1,
			[DefaultValue(.5f)] float radius2, [DefaultValue(1.0f)] float length, [DefaultValue(10)] int stacks,
			Color color, bool fill)
		{
			// Full 2 * PI sweep. Fill drives both the material and the wireframe switch below.
			XMeshSprite cylinder = new XMeshSprite(new XCylinderMesh(
				radius1, radius2, length, stacks, (float)Math.PI * 2,
				XMaterialSprite.GetSimpleMaterial(color, fill, true)));
			// Unfilled cylinders are drawn as wireframe.
			if (!fill)
			{
				cylinder.RenderDetail = FillMode.WireFrame;
			}

			cylinder.Position = new Vector3(x, y, z);

			Sprites.Add(cylinder);
			return cylinder;
		}

		/// <summary>
		/// Adds a polygon to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of <see cref="Vector3"/> values, specifying the polygon's vertices.
		/// </param>
		/// <returns>Returns the new <see cref="XFaceSprite"/>.</returns>
		public XFaceSprite AddFace(Vector3[] vertices)
		{
			// The face always uses defaultColor. Unlike AddTriangle, there is no outline option.
			return AddFace(vertices, defaultColor);
		}

		/// <summary>
		/// Adds a polygon to the scene.
		/// </summary>
		/// <param name="vertices">
		/// An array of <see cref="Vector3"/> values, specifying the polygon's vertices.
		/// </param>
		/// <param name="color">The color of the new polygon.</param>
		/// <returns>Returns the new <see cref="XFaceSprite"/>.</returns>
		public XFaceSprite AddFace(Vector3[] vertices, Color color)
		{
			// The caller's array goes to XFaceSprite unchanged and unchecked. Faces are never
			// reordered, unlike filled rectangles.
			XFaceSprite face = new XFaceSprite(vertices, color);
			Sprites.Add(face);
			return face;
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="a">
		/// A <see cref="Vector3"/> that specifies the position of
		/// the first vertex of the new polygon.
		/// </param>
		/// <param name="b">
		/// A <see cref="Vector3"/> that specifies the position of
		/// the second vertex of the new polygon.
		/// </param>
		/// <param name="c">
		/// A <see cref="Vector3"/> that specifies the position of
		/// the third vertex of the new polygon.
		/// </param>
		/// <returns>Returns the new <see cref="XFaceSprite"/>.</returns>
		public XFaceSprite AddFace(
			Vector3 a, Vector3 b, Vector3 c)
		{
			// The three points go into a fresh array, so the caller's values are not shared.
			Vector3[] vertices = { a, b, c };
			return AddFace(vertices, defaultColor);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="a">
		/// A <see cref="Vector3"/> that specifies the position of
		/// the first vertex of the new polygon.
		/// </param>
		/// <param name="b">
		/// A <see cref="Vector3"/> that specifies the position of
		/// the second vertex of the new polygon.
		/// </param>
		/// <param name="c">
		/// A <see cref="Vector3"/> that specifies the position of
		/// the third vertex of the new polygon.
		/// </param>
		/// <param name="color">The color of the new polygon.</param>
		/// <returns>Returns the new <see cref="XFaceSprite"/>.</returns>
		public XFaceSprite AddFace(
			Vector3 a, Vector3 b, Vector3 c, Color color)
		{
			Vector3[] vertices = { a, b, c };
			// The points are passed in the order given, in the given color.
			return AddFace(vertices, color);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="x1">First vertex X Coordinate.</param>
		/// <param name="y1">First vertex Y Coordinate.</param>
		/// <param name="z1">First vertex Z Coordinate.</param>
		/// <param name="x2">Second vertex X Coordinate.</param>
		/// <param name="y2">Second vertex Y Coordinate.</param>
		/// <param name="z2">Second vertex Z Coordinate.</param>
		/// <param name="x3">Third vertex X Coordinate.</param>
		/// <param name="y3">Third vertex Y Coordinate.</param>
		/// <param name="z3">Third vertex Z Coordinate.</param>
		/// <returns>Returns the new <see cref="XFaceSprite"/>.</returns>
		public XFaceSprite AddFace(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3) };
			// Nine coordinates become three points, filled in defaultColor.
			return AddFace(vertices, defaultColor);
		}

		/// <summary>
		/// Adds a triangle to the scene.
		/// </summary>
		/// <param name="x1">First vertex X Coordinate.</param>
		/// <param name="y1">First vertex Y Coordinate.</param>
		/// <param name="z1">First vertex Z Coordinate.</param>
		/// <param name="x2">Second vertex X Coordinate.</param>
		/// <param name="y2">Second vertex Y Coordinate.</param>
		/// <param name="z2">Second vertex Z Coordinate.</param>
		/// <param name="x3">Third vertex X Coordinate.</param>
		/// <param name="y3">Third vertex Y Coordinate.</param>
		/// <param name="z3">Third vertex Z Coordinate.</param>
		/// <param name="color">The color of the new polygon.</param>
		/// <returns>Returns the new <see cref="XFaceSprite"/>.</returns>
        [MELMEREN.XUtility.DefaultMethod()]
		public XFaceSprite AddFace(
			float x1, float y1, float z1,
			float x2, float y2, float z2,
			float x3, float y3, float z3, Color color)
		{
			Vector3[] vertices ={ new Vector3(x1, y1, z1), new Vector3(x2, y2, z2), new Vector3(x3, y3, z3) };
			// Nine coordinates become three points, filled in the given color.
			return AddFace(vertices, color);
		}
		#endregion
	}
}
