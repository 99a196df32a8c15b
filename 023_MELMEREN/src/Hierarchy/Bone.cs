/*
 * Builds a tree of bones from a sprite hierarchy and searches it depth-first. Each bone wraps its
 * node's mesh in a new XMeshSprite and attaches it under its parent bone's sprite. The constructor
 * recurses into child sprites. Children that are mesh containers, or that have children of their
 * own, become child bones; the rest are removed, and then the consumed source sprite is removed
 * too. The lookups test the current bone before its children, in list order, so the first match in
 * pre-order wins. GetRootBone walks the other way, up through Parent.
 */
using System;
using System.Collections;
using MELMEREN.XSpace;

namespace MELMEREN.Hierarchy
{
	public partial class Bone
	{
		#region Properties

		//*******************************
		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		//*******************************
		public XSprite SourceSprite
		{
			get {return sourceSprite;}
			set {sourceSprite = value;}
		}

		//*******************************
		public XMeshSprite Sprite
		{
			get {return sprite;}
			set {sprite = value;}
		}

		//*******************************
		public ArrayList Bones 
		{
			get {return bones;}
			set {bones = value;}
		}

		//*******************************
		public Bone Parent
		{
			get {return parent;}
			set {parent = value;}
		}

		//*******************************
		public bool IsRootBone
		{
			get {return isRootBone;}
			set {isRootBone = value;}
		}

		#endregion

		#region Public methods

		//*******************************
		public bool ContainsBone(Bone b)
		{
			if (this == b)
				return true;
			foreach(Bone bone in Bones)
				if (bone.ContainsBone(b))
					return true;
			return false;
		}

		//*******************************
		public bool ContainsSprite(XSprite s)
		{
			if (Sprite == s)
				return true;
			foreach(Bone bone in Bones)
				if (bone.ContainsSprite(s))
					return true;
			return false;
		}
		
		//*******************************
		public void Reset()
		{
			foreach(Bone bone in Bones)
				bone.Reset();
		}

		//*******************************
		public Bone GetBoneByName(string boneName)
		{
			if (Name == boneName)
				return this;
			foreach(Bone bone in Bones)
			{
				Bone b = bone.GetBoneByName(boneName);
				if (b != null)
					return b;
			}
			return null;
		}

		//*******************************
		public Bone GetBoneBySprite(XSprite s)
		{
			if (Sprite == s)
				return this;
			foreach(Bone bone in Bones)
			{
				Bone b = bone.GetBoneBySprite(s);
				if (b != null)
					return b;
			}
			return null;
		}

		//*******************************
		public Bone GetRootBone()
		{
			// Walks up through Parent until it reaches a bone flagged IsRootBone. Some ancestor
			// must carry that flag, because reaching a bone whose Parent is null throws.
			if (isRootBone)
				return this;
			else
				return Parent.GetRootBone();
		}
 
		#endregion

		#region Private fields
		private XSprite sourceSprite;
		private XMeshSprite sprite;
		private Bone parent;
		private bool isRootBone;
		private string name = string.Empty;
		private ArrayList bones = new ArrayList();

		#endregion

		#region Constructors

		//**********************************************************
		public Bone(XWorld world, XSprite xsprite, XSprite sourceSprite, Bone parent, string name)
		{
			this.parent = parent;
			this.Sprite = new XMeshSprite(GetXMaterialMeshFromSprite(xsprite));
			this.SourceSprite = GetAnimationMeshMeshSpriteFromSprite(sourceSprite);
			// Parent must be assigned before this point, since the new sprite is attached beneath
			// the parent's sprite. A null parent leaves the sprite unattached.
			if (Parent != null)
				Parent.Sprite.Add(Sprite);
			Name = name;
			this.Sprite.Name = name;
			int spritesCount = xsprite.Sprites.Count;
			if (spritesCount > 0)
			{
				for (int i = 0; i < spritesCount; i++)
				{
					// Each pass reads the first child rather than index i. Both branches end by
					// calling Remove on that child, either directly or through the recursive
					// constructor.
					XSprite s = xsprite.Sprites[0];
					if (s.Name.IndexOf("MeshContainer") >= 0 || s.Sprites.Count>0)
					{
						Bone b = new Bone(world, s, sourceSprite[i], this, s.Name);
						bones.Add(b);
					}
					else
						s.Remove();
				}
			}
			xsprite.Remove();
		}

		//*******************************
		private XSprite GetAnimationMeshMeshSpriteFromSprite(XSprite xsprite)
		{
			// An unnamed child is descended into and its result is returned at once, so siblings
			// after it are never checked. With no match, the given sprite itself is returned.
			foreach(XSprite s in xsprite.Sprites)
				if (s.Name.IndexOf("MeshContainer") >= 0 && s is XAnimationMeshMeshSprite)
					return s;
				else if (s.Name == string.Empty) {
					return GetAnimationMeshMeshSpriteFromSprite(s);
				}
			return xsprite;
		}
		#endregion
	}
}
