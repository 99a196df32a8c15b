/*
 * Maps integer grid positions to BaltieSpaceCube objects, creating each cube the first time it is
 * looked up. World coordinates are converted to grid positions by the owning BaltieSpace. It
 * listens to a root sprite's subsprite events: a removal detaches the sprite from its cube and
 * drops any Baltie built on it, while an insertion does nothing here. It also writes and reads the
 * whole grid as a Cubes XML element, handing each Cube element to BaltieSpaceCube.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using Microsoft.DirectX;
using MELMEREN.XSpace;

namespace MELMEREN.Baltie
{
	#region BaltieSpaceCubes
	/// <summary>
	/// Baltie space cubes collection.
	/// </summary>
	public class BaltieSpaceCubes : IEnumerable
	{
		#region Data members

		private Hashtable posToCube;
		private BaltieSpace space;
		/// <summary>
		/// The handlers are created once in the constructor, so DetachRoot unsubscribes the same
		/// delegates that AttachRoot subscribed.
		/// </summary>
		private XSpriteSubspriteInsertedHandler insertSpriteHandler;
		private XSpriteSubspriteRemovedHandler removeSpriteHandler;

		#endregion Data members

		#region Construction

		protected internal BaltieSpaceCubes(BaltieSpace space)
		{
			posToCube = new Hashtable();
			this.space = space;
			insertSpriteHandler = new XSpriteSubspriteInsertedHandler(Root_SubspriteInserted);
			removeSpriteHandler = new XSpriteSubspriteRemovedHandler(Root_SubspriteRemoved);
		}

		#endregion Construction

		#region Attaching/detaching from root (internal)

		protected internal void AttachRoot(XSprite root)
		{
			if(root == null)
				throw new ArgumentNullException("root");
			root.SubspriteInserted += insertSpriteHandler;
			root.SubspriteRemoved += removeSpriteHandler;
		}

		protected internal void DetachRoot(XSprite root)
		{
			if(root == null)
				throw new ArgumentNullException("root");
			root.SubspriteInserted -= insertSpriteHandler;
			root.SubspriteRemoved -= removeSpriteHandler;
		}

		#endregion Attaching/detaching from root (internal)

		#region Public interface

		/// <summary>
		/// Gets the Baltie space to which these objects belong.
		/// </summary>
		public BaltieSpace Space
		{
			get { return space; }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public BaltieSpaceCube this[Vector3Int cubeXYZ]
		{
			get
			{
				lock(SyncRoot)
				{
					// Lookup never returns null: a missing position gets a new empty cube that
					// stays in the table, so a plain read also grows Count.
					BaltieSpaceCube info = (BaltieSpaceCube)posToCube[cubeXYZ];
					if(info == null)
					{
						info = new BaltieSpaceCube(this, cubeXYZ);
						posToCube.Add(cubeXYZ, info);
					}
					return info;
				}
			}
		}

		public BaltieSpaceCube this[int cubeX, int cubeY, int cubeZ]
		{
			get
			{
				return this[new Vector3Int(cubeX, cubeY, cubeZ)];
			}
		}

		/// <param name="xyz">Position or relative coordinates in the space.</param>
		public BaltieSpaceCube this[Vector3 xyz]
		{
			get
			{
				// The space maps world coordinates to a grid position, so any two points inside
				// the same cube yield the same object.
				return this[space.PositionToCubePosition(xyz)];
			}
		}

		/// <param name="x">X coordinate or relative coordinate in the space.</param>
		/// <param name="y">Y coordinate or relative coordinate in the space.</param>
		/// <param name="z">Z coordinate or relative coordinate in the space.</param>
		public BaltieSpaceCube this[float x, float y, float z]
		{
			get { return this[new Vector3(x, y, z)]; }
		}

		public int Count
		{
			// Counts every cube created so far, including empty ones that exist only because a
			// lookup created them.
			get { return posToCube.Count; }
		}

		#endregion Public interface

		#region Internal interface

		internal void AttachSprite(XSprite sprite)
		{
			// Notice that we don't explicitly attach all the subsprites in this method, 
			// as we listen on the root sprite for subsprite insert events.
		}

		internal void DetachSprite(XSprite sprite)
		{
			// Holds the sprite's lock while its cube link is cleared, then also takes the space
			// lock to remove a Baltie found for the sprite.
			lock(sprite.SyncRoot)
			{
				BaltieSpaceCube info = BaltieSpaceCube.GetCube(sprite);
				if(info != null)
					info.DetachSprite(sprite);

				Baltie balt = Baltie.GetBaltieFromSprite(sprite);
				if(balt != null)
				{
					lock(Space.SyncRoot)
					{
						Space.Balties.Remove(balt);
					}
				}
			}
		}

		private void Root_SubspriteInserted(XSprite sender, XSprite insertedSprite)
		{
			this.AttachSprite(insertedSprite);
		}

		private void Root_SubspriteRemoved(XSprite sender, XSprite removedSprite)
		{
			this.DetachSprite(removedSprite);
		}

		internal void InternalClear()
		{
			lock(SyncRoot)
			{
				// Enumeration goes through the Hashtable, so each item is a DictionaryEntry whose
				// Value is the cube.
				foreach(DictionaryEntry entry in this)
				{
					BaltieSpaceCube cube = (BaltieSpaceCube)entry.Value;
					cube.InternalClear();
				}
			}
		}

		internal void XmlWrite(XScene scene, XmlWriter writer)
		{
			lock(SyncRoot)
			{
				writer.WriteStartElement("Cubes");
				// Cubes with no sprites write nothing, so the element lists only occupied cubes.
				foreach(BaltieSpaceCube cube in this.posToCube.Values)
				{
					cube.XmlWrite(scene, writer);
				}
				writer.WriteEndElement();
			}
		}

		#endregion Internal interface

		#region Synchronization

		public object SyncRoot
		{
			get
			{
				 return this;
			}
		}

		#endregion

		#region Persistence

		internal void XmlRead(XScene scene, XmlReader reader)
		{
			lock(SyncRoot)
			{
				// An empty Cubes element has no end tag, so one ReadStartElement consumes it.
				// Otherwise each child Cube is read in turn, which creates the cube and reattaches
				// its sprites by id, until the closing tag is reached.
				if(!reader.IsEmptyElement)
				{
					reader.ReadStartElement("Cubes");
					while(reader.IsStartElement())
						BaltieSpaceCube.XmlRead(this, scene, reader);
					if(reader.NodeType == XmlNodeType.EndElement)
						reader.ReadEndElement();
				}
				else
				{
					reader.ReadStartElement("Cubes");
				}
			}
		}

		#endregion Persistence

		#region Enumeration

		public IEnumerator GetEnumerator()
		{
			return posToCube.GetEnumerator();
		}

		#endregion Enumeration
	}
	#endregion BaltieSpaceCubes
}
