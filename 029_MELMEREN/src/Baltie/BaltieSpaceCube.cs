using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Xml;
using Microsoft.DirectX;
using MELMEREN.XSpace;
using MELMEREN.XSpace.Design;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie
{
	#region BaltieSpaceCube
	/// <summary>
	/// Information about a baltie space cube.
	/// </summary>
	public class BaltieSpaceCube : IXSpriteCollectionOwner
	{
		#region Data members

		/// <summary>
		/// The grid position is fixed at construction and is the key this cube is stored under in
		/// its owning collection.
		/// </summary>
		private Vector3Int cubePosition;
		private BaltieSpaceCubes cubes;
		/// <summary>
		/// Both collections are created lazily on first access to Sprites or ConjuredSprites; until
		/// then the fields are null, and the null checks below depend on that.
		/// </summary>
		private XSprite.XSpriteCollection sprites;
		private XSprite.XSpriteCollection conjuredSprites;

		#endregion Data members

		#region Construction and finalization

		// internal
		internal BaltieSpaceCube(BaltieSpaceCubes cubes, Vector3Int cubeXYZ)
		{
			this.cubes = cubes;
			cubePosition = cubeXYZ;
		}

		#endregion Construction and finalization

		#region Member Interface

		/// <summary>
		/// Gets the Baltie space to which these objects belong.
		/// </summary>
		public BaltieSpace Space
		{
			get
			{
				return cubes.Space;
			}
		}

		/// <summary>
		/// Gets the cubes to which this cube belongs.
		/// </summary>
		public BaltieSpaceCubes Cubes
		{
			get
			{
				return cubes;
			}
		}

		/// <summary>
		/// Gets the grid position of this cube.
		/// </summary>
		public Vector3Int Position
		{
			get
			{
				return cubePosition;
			}
		}

		/// <summary>
		/// Gets the X grid position of this cube.
		/// </summary>
		public int CubeX
		{
			get
			{
				return cubePosition.X;
			}
		}

		/// <summary>
		/// Gets the Y grid position of this cube.
		/// </summary>
		public int CubeY
		{
			get
			{
				return cubePosition.Y;
			}
		}

		/// <summary>
		/// Gets the Z grid position of this cube.
		/// </summary>
		public int CubeZ
		{
			get
			{
				return cubePosition.Z;
			}
		}

		/// <summary>
		/// Gets the x, y, z dimensions of size of this cube.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(Vector3Converter))]
		public Vector3 Size
		{
			get
			{
				return Space.CubeSize;
			}
		}

		/// <summary>
		/// Gets the sprite collection.
		/// </summary>
		public XSprite.XSpriteCollection Sprites
		{
			get
			{
				lock(SyncRoot)
				{
					if(sprites == null)
					{
						sprites = new XSprite.XSpriteCollection(this);
					}
					return sprites;
				}
			}
		}

		/// <summary>
		/// Gets the object to synchronize all accesses to this cube on.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Gets the sprite collection for conjured sprites.
		/// </summary>
		public XSprite.XSpriteCollection ConjuredSprites
		{
			get
			{
				lock(SyncRoot)
				{
					if(conjuredSprites == null)
					{
						conjuredSprites = new XSprite.XSpriteCollection(this);
					}
					return conjuredSprites;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether any sprites currently are registered with this
		/// cube.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				lock(SyncRoot)
				{
					// Only the main sprite collection counts; conjured sprites are not considered.
					return sprites == null || sprites.Count == 0;
				}
			}
		}

		/// <summary>
		/// Removes all sprites from this cube
		/// </summary>
		/// <param name="conjuredOnly">To remove only the conjured sprites from the cube, otherwise all sprites will be removed.</param>
		public void Clear(bool conjuredOnly)
		{
			lock(SyncRoot)
			{
				if(conjuredSprites != null)
				{
					if(conjuredOnly)
					{
						// With conjuredOnly set, each conjured sprite removes itself, and the last
						// one is taken each time so the indexes of the rest stay valid. Without
						// it, only the conjured list is emptied and the main list is handled
						// below.
						while(conjuredSprites.Count > 0)
						{
							int index = conjuredSprites.Count;
							conjuredSprites[index - 1].Remove();
						}
					}
					else
					{
						conjuredSprites.Clear();
					}
				}
				if(!conjuredOnly)
				{
					if(sprites != null)
					{
						while(sprites.Count > 0)
						{
							int index = sprites.Count;
							sprites[index - 1].Remove();
						}
					}
				}
			}
		}


		/// <summary>
		/// Removes all sprites from this cube.
		/// </summary>
		public void Clear()
		{
			Clear(false);
		}

		#endregion Member Interface

		#region Member Interface (internal)

		internal void InternalClear()
		{
			lock(SyncRoot)
			{
				// Unlike Clear, this detaches sprites from the cube without calling Remove on
				// them, so they stay in the scene and only lose their cube link.
				if(conjuredSprites != null)
				{
					conjuredSprites.Clear();
				}
				if(sprites != null)
				{
					while(sprites.Count > 0)
					{
						int index = sprites.Count;
						DetachSprite(sprites[index - 1]);
					}
				}
			}
		}

		/// <summary>
		/// The cube is stored in the sprite's attributes keyed by this type; GetCube reads that
		/// entry to find a sprite's cube.
		/// </summary>
		internal void AttachSprite(XSprite sprite)
		{
			if(sprite == null)
				throw new ArgumentNullException("sprite");
			lock(SyncRoot)
			{
				Sprites.Add(sprite);
				sprite.Attributes[typeof(BaltieSpaceCube)] = this;
			}
		}

		internal void DetachSprite(XSprite sprite)
		{
			if(sprite == null)
				throw new ArgumentNullException("sprite");
			lock(SyncRoot)
			{
				if(conjuredSprites != null)
				{
					int index = conjuredSprites.IndexOf(sprite);
					if(index >= 0)
						conjuredSprites.RemoveAt(index);
				}
				Sprites.Remove(sprite);
				// The current cube is kept under the LastCube key before it is cleared, so
				// GetLastCube still reports where a detached sprite last was.
				sprite.Attributes[typeof(LastCube)] = sprite.Attributes[typeof(BaltieSpaceCube)];
				sprite.Attributes[typeof(BaltieSpaceCube)] = null;
			}
		}

		/// <summary>
		/// Registers a sprite that is in this cube as conjured.
		/// </summary>
		/// <param name="sprite">Sprite in this cube.</param>
		public void RegisterAsConjured(XSprite sprite)
		{
			lock(SyncRoot)
			{
				// A sprite can be marked conjured only by the cube it is attached to; for example,
				// registering a sprite that sits in cube (1,0,0) with cube (2,0,0) throws.
				if(GetCube(sprite) != this)
					throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpaceCube.SpriteNotInCube"), "sprite");
				ConjuredSprites.Add(sprite);
			}
		}

		#endregion Member Interface (internal)

		#region Member Interface (static)

		public static BaltieSpaceCube GetCube(XSprite sprite)
		{
			return (BaltieSpaceCube)sprite.Attributes[typeof(BaltieSpaceCube)];
		}

		public static BaltieSpaceCube GetLastCube(XSprite sprite)
		{
			return (BaltieSpaceCube)sprite.Attributes[typeof(LastCube)];
		}
		#endregion Member Interface (static)

		#region Utility
		/// <summary>
		/// Points.
		/// </summary>
		/// <param name="point">Kind of point to get.</param>
		/// <returns>Cube point.</returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public Vector3 GetPoint(XRelativePoint point)
		{
			return Space.GetCubePoint(cubePosition, point);
		}

		/// <summary>
		/// Gets the position in absolute space of the minimum point of the cube.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(Vector3Converter))]
		public Vector3 SpacePosition
		{
			get
			{
				return Space.GetCubePoint(cubePosition, XRelativePoint.Min);
			}
		}

		/// <summary>
		/// Gets the bounding volume of the cube.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XAxisAlignedBox BoundingVolume
		{
			get
			{
				return Space.GetCubeBoundingVolume(cubePosition);
			}
		}

		#endregion

		#region LastCube

		/// <summary>
		/// Exists only as a distinct attribute key for a sprite's previous cube.
		/// </summary>
		internal class LastCube
		{}

		#endregion

		#region Persistence

		internal void XmlWrite(XScene scene, XmlWriter writer)
		{
			lock(SyncRoot)
			{
				if(IsEmpty)
					return;
				writer.WriteStartElement("Cube");
				writer.WriteAttributeString("X", XmlConvert.ToString(cubePosition.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(cubePosition.Y));
				writer.WriteAttributeString("Z", XmlConvert.ToString(cubePosition.Z));

				// The content is a space, then each sprite's scene id followed by ';', then a
				// space. For example, ids 3 and 7 give " 3;7; ".
				writer.WriteString(" ");
				foreach(XSprite sprite in this.Sprites)
				{
					writer.WriteString(XmlConvert.ToString(scene.GetSpriteId(sprite)));
					writer.WriteString(";");
				}
				writer.WriteString(" ");

				writer.WriteEndElement();
			}
		}

		internal static BaltieSpaceCube XmlRead(BaltieSpaceCubes cubes, XScene scene, XmlReader reader)
		{
			if(!reader.IsStartElement("Cube"))
				throw new XmlException();
			Vector3Int pos = Vector3Int.Empty;
			pos.X = XmlConvert.ToInt32(reader.GetAttribute("X"));
			pos.Y = XmlConvert.ToInt32(reader.GetAttribute("Y"));
			pos.Z = XmlConvert.ToInt32(reader.GetAttribute("Z"));
			
			BaltieSpaceCube info = cubes[pos];

			// The padding is trimmed and the trailing ';' leaves an empty last piece, which the
			// Length check skips; ids with no sprite in the scene are ignored.
			string idsText = reader.ReadString().Trim();
			// Moves past the end of the Cube element so that the caller's IsStartElement loop sees
			// the next sibling.
			reader.Read();

			string[] ids = idsText.Split(';');
			foreach(string id in ids)
			{
				if(id.Length > 0)
				{
					int spriteId = XmlConvert.ToInt32(id);
					XSprite sprite = scene.GetSpriteFromId(spriteId);
					if(sprite != null)
					{
						info.AttachSprite(sprite);
					}
				}
			}

			return info;
		}

		#endregion Persistence
	
		#region Model/object existence utilities.
		/// <summary>
		/// Gets whether or not at least one sprite or subsprite in the cube references
		/// the given model.
		/// </summary>
		/// <param name="model">Model to search for.</param>
		public bool ContainsModel(XModel model)
		{
			// A null model asks whether the cube holds no sprites at all.
			if(model == null)
				return Sprites.Count == 0;
			return Sprites.FindModelSprite(model) != null;
		}

		/// <summary>
		/// Gets whether or not at least one sprite or subsprite in the cube references
		/// the given model.
		/// </summary>
		/// <param name="modelName">Model to search for.</param>
		public bool ContainsModel([LiteralType("Model")] string modelName)
		{
			if(modelName == null)
				return Sprites.Count == 0;
			return Sprites.FindModelSprite(modelName) != null;
		}
		#endregion

		#region IXSpriteCollectionOwner Members

		/// <summary>
		/// The owner callbacks do nothing, so adding to or removing from the collections has no
		/// side effects apart from the collection change itself.
		/// </summary>
		void IXSpriteCollectionOwner.OnSpriteInsert(int index, XSprite value)
		{
		}

		void IXSpriteCollectionOwner.OnSpriteInsertComplete(int index, XSprite value)
		{
		}

		void IXSpriteCollectionOwner.OnSpriteRemove(int index, XSprite value)
		{
		}

		void IXSpriteCollectionOwner.OnSpriteRemoveComplete(int index, XSprite value)
		{
		}

		void IXSpriteCollectionOwner.OnSpriteSet(int index, XSprite oldValue, XSprite newValue)
		{
		}

		void IXSpriteCollectionOwner.OnSpriteSetComplete(int index, XSprite oldValue, XSprite newValue)
		{
		}

		void IXSpriteCollectionOwner.OnSpritesClear()
		{
		}

		void IXSpriteCollectionOwner.OnSpritesClearComplete()
		{
		}

		object IXSpriteCollectionOwner.SyncRoot
		{
			get
			{
				return this;
			}
		}

		#endregion
	}
	#endregion BaltieSpaceCube
}
