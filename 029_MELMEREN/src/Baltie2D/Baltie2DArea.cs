using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Microsoft.DirectX;
using MELMEREN.XSpace;

namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// The field grid the 2D Balties walk on: <see cref="FieldCountX"/> by
	/// <see cref="FieldCountY"/> fields, each holding a tile (<see cref="Baltie2DTile.None"/> when
	/// empty). Field (0, 0) is the top-left field and y grows downwards; on the sprite the grid's
	/// bottom row lies at y = 0.
	/// </summary>
	public class Baltie2DArea : XSprite
	{
		#region Fields and ctor
		/// <summary>The tag of the area's part of a saved scene.</summary>
		public static readonly string SceneExtensionTag = typeof(Baltie2DArea).FullName;

		/// <summary>Columns of a new area.</summary>
		public const int DefaultFieldCountX = 15;
		/// <summary>Rows of a new area.</summary>
		public const int DefaultFieldCountY = 10;

		private int fieldCountX, fieldCountY;
		private Baltie2DTile[,] fields;
		private XSprite2D[,] fieldSprites;
		private readonly List<Baltie2D> balties = new List<Baltie2D>();
		private readonly XAnimationTable animationTable;

		/// <summary>Raised after the number of fields changed.</summary>
		public event EventHandler FieldCountChanged;

		/// <summary>
		/// Makes an empty area of <see cref="DefaultFieldCountX"/> by
		/// <see cref="DefaultFieldCountY"/> fields.
		/// </summary>
		public Baltie2DArea()
		{
			SetFieldCount(DefaultFieldCountX, DefaultFieldCountY);
			animationTable = new XAnimationTable(this);
		}
		#endregion

		#region Size
		/// <summary>Number of columns.</summary>
		public int FieldCountX
		{
			get { return fieldCountX; }
		}

		/// <summary>Number of rows.</summary>
		public int FieldCountY
		{
			get { return fieldCountY; }
		}

		/// <summary>Width of a field in pixels (the width of a tile).</summary>
		public int FieldWidth
		{
			get { return Baltie2DImageTiles.DefaultTileWidth; }
		}

		/// <summary>Height of a field in pixels (the height of a tile).</summary>
		public int FieldHeight
		{
			get { return Baltie2DImageTiles.DefaultTileHeight; }
		}

		/// <summary>Width of the area in pixels, unscaled.</summary>
		public int Width
		{
			get { return fieldCountX * FieldWidth; }
		}

		/// <summary>Height of the area in pixels, unscaled.</summary>
		public int Height
		{
			get { return fieldCountY * FieldHeight; }
		}

		/// <summary>
		/// Resizes the grid; fields that stay keep their tiles, Balties outside the new grid are
		/// moved onto its last column or row.
		/// </summary>
		public void SetFieldCount(int countX, int countY)
		{
			if (countX <= 0)
				throw new ArgumentOutOfRangeException("countX");
			if (countY <= 0)
				throw new ArgumentOutOfRangeException("countY");
			lock (SyncRoot)
			{
				Baltie2DTile[,] oldFields = fields;
				XSprite2D[,] oldSprites = fieldSprites;
				int oldX = fieldCountX, oldY = fieldCountY;
				fieldCountX = countX;
				fieldCountY = countY;
				fields = new Baltie2DTile[countX, countY];
				fieldSprites = new XSprite2D[countX, countY];
				for (int x = 0; x < countX; x++)
					for (int y = 0; y < countY; y++)
						fields[x, y] = Baltie2DTile.None;
				if (oldFields != null)
				{
					for (int x = 0; x < oldX; x++)
						for (int y = 0; y < oldY; y++)
						{
							if (oldSprites[x, y] != null)
								oldSprites[x, y].Remove();
							if (x < countX && y < countY && oldFields[x, y] != Baltie2DTile.None)
								SetTile(x, y, oldFields[x, y]);
						}
					foreach (Baltie2D baltie in balties)
						baltie.SetPosition(Math.Min(baltie.FieldX, countX - 1), Math.Min(baltie.FieldY, countY - 1));
				}
			}
			if (FieldCountChanged != null)
				FieldCountChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Placement on the sprite
		/// <summary>X of the area in its parent; the area's left edge.</summary>
		public new float X
		{
			get { return Position.X; }
			set { lock (SyncRoot) SetPosition(value, Position.Y, Position.Z); }
		}

		/// <summary>Y of the area in its parent; the area's bottom edge.</summary>
		public new float Y
		{
			get { return Position.Y; }
			set { lock (SyncRoot) SetPosition(Position.X, value, Position.Z); }
		}

		/// <summary>The scale of X and Y (and Z) as one number.</summary>
		public float ScaleXY
		{
			get { return ScaleXYZ; }
			set { ScaleXYZ = value; }
		}

		/// <summary>The position within the area of the lower-left corner of field (x, y).</summary>
		public Vector3 GetFieldPosition(int x, int y)
		{
			return new Vector3(x * FieldWidth, (fieldCountY - 1 - y) * FieldHeight, 0);
		}
		#endregion

		#region Tiles
		/// <summary>The bank the area's tiles come from.</summary>
		public Baltie2DTilesBank TilesBank
		{
			get { return Baltie2DTilesBank.Instance; }
		}

		/// <summary>Whether (x, y) is a field of the area.</summary>
		public bool IsInside(int x, int y)
		{
			return x >= 0 && y >= 0 && x < fieldCountX && y < fieldCountY;
		}

		/// <summary>
		/// The tile on field (x, y); outside the area it is <see cref="Baltie2DTile.Border"/>.
		/// </summary>
		public Baltie2DTile GetTile(int x, int y)
		{
			lock (SyncRoot)
				return IsInside(x, y) ? fields[x, y] : Baltie2DTile.Border;
		}

		/// <summary>
		/// Puts a tile on field (x, y), replacing the one there; <see cref="Baltie2DTile.None"/>
		/// empties the field.
		/// </summary>
		public void SetTile(int x, int y, Baltie2DTile tile)
		{
			if (tile == null)
				throw new ArgumentNullException("tile");
			if (!IsInside(x, y))
				throw new ArgumentOutOfRangeException(x < 0 || x >= fieldCountX ? "x" : "y");
			lock (SyncRoot)
			{
				fields[x, y] = tile;
				if (fieldSprites[x, y] != null)
				{
					fieldSprites[x, y].Remove();
					fieldSprites[x, y] = null;
				}
				if (tile != Baltie2DTile.None)
				{
					XSprite2D sprite = new XSprite2D(TilesBank.GetTilesBitmap(tile));
					((XSprite)sprite).Position = GetFieldPosition(x, y);
					fieldSprites[x, y] = sprite;
					Add(sprite);
				}
			}
		}

		/// <summary>
		/// Whether a Baltie may step on field (x, y): the field lies in the area and its tile is
		/// passable.
		/// </summary>
		public bool IsPassable(int x, int y)
		{
			lock (SyncRoot)
				return IsInside(x, y) && fields[x, y].IsPassable;
		}
		#endregion

		#region Balties and animations
		/// <summary>The Balties of the area, the first one is the form's Baltie.</summary>
		public IList<Baltie2D> Balties
		{
			get
			{
				lock (SyncRoot)
					return new ReadOnlyCollection<Baltie2D>(balties.ToArray());
			}
		}

		/// <summary>Puts a Baltie into the area; it stays hidden until shown.</summary>
		public void Add(Baltie2D baltie)
		{
			if (baltie == null)
				throw new ArgumentNullException("baltie");
			lock (SyncRoot)
			{
				if (balties.Contains(baltie))
					return;
				balties.Add(baltie);
				baltie.Area = this;
				base.Add(baltie);
				baltie.SetPosition(baltie.FieldX, baltie.FieldY);
			}
		}

		/// <summary>Pictures moving over the area (e.g. thrown snowballs).</summary>
		public XAnimationTable AnimationTable
		{
			get { return animationTable; }
		}
		#endregion
	}
}
