/*
 * Keeps a 3D grid of equally sized cubes on top of an XScene whose root sprite holds every placed
 * sprite, together with a collection of Baltie figures and one current figure. Placement works out
 * where a sprite must sit so that a chosen point of its bounding box lines up with the same point
 * of the target cell, then puts it under the root sprite and attaches it to the cell. The default
 * figure is created lazily, the first time Baltie, Balties or Add is used. Loading and saving go
 * through XScene with extension readers and writers. This class writes its own element holding the
 * cube data and the figures. Shared state is guarded by locking the space itself and then the
 * figure collection, always in that order.
 */
using System;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Microsoft.DirectX;
using MELMEREN.XUtility;
using MELMEREN.XSpace;
using RENSANIA;

namespace MELMEREN.Baltie
{
    /// <summary>
    /// Implementing IXSceneExtensionWriter lets every SaveScene overload pass this instance as the
    /// first writer. Deriving from MarshalByRefObject means callers in another AppDomain reach it
    /// through a proxy, not a copy.
    /// </summary>
    public class BaltieSpace : MarshalByRefObject, IXSceneExtensionWriter
    {
        /// <summary>
        /// The element name is the full type name, for both writing and matching in
        /// BaltieSpaceSceneReader. Renaming or moving the class changes the tag, and scene files
        /// written under the old name are then no longer recognised.
        /// </summary>
        private static readonly string SceneExtensionTag = typeof(BaltieSpace).FullName;
        /// <summary>
        /// Two units per side on every axis. FromFile also uses it to turn loaded figure positions
        /// into cell indexes.
        /// </summary>
        public static readonly Vector3 DefaultCubeSize = new Vector3(2, 2, 2);

        /// <summary>
        /// The current figure. It may be null after Remove takes it away; the next Add fills it
        /// again only while it is null.
        /// </summary>
        private Baltie baltie;
        private BaltieCollection balties;
        private BaltieSpaceCubes cubes;
        private XScene scene;
        private Vector3 cubeSize;

        private XAudioTable audioTable;
        private XAnimationTable animationTable;

        /// <summary>
        /// Guards lazy creation of the default figure. FromFile sets it directly so that a loaded
        /// figure stands in for the default one.
        /// </summary>
        private bool defaultBaltieCreated = false;

        /// <summary>
        /// The unused int only picks this overload. It leaves the scene unset, so AttachScene must
        /// run before anything touches scene or the root sprite; FromFile relies on this to attach
        /// a scene it has already loaded.
        /// </summary>
        private BaltieSpace(Vector3 cubeSize, int fake)
        {
            this.cubeSize = cubeSize;
            this.balties = new BaltieCollection(this);
            this.cubes = new BaltieSpaceCubes(this);
        }

        /// <summary>
        /// Roots the cube bookkeeping at the scene's root sprite. Placement, the implicit XSprite
        /// conversion and AnimationTable all depend on this having run.
        /// </summary>
        private void AttachScene(XScene scene)
        {
            if (scene == null) throw new ArgumentNullException("scene");

            this.scene = scene;
            cubes.AttachRoot(scene.RootSprite);
        }

        public BaltieSpace(Vector3 cubeSize)
            : this(cubeSize, 0)
        {
            AttachScene(new XScene());
        }

        public BaltieSpace()
            : this(DefaultCubeSize)
        {
        }

        /// <summary>
        /// Lets designers and property grids display and edit the Vector3.
        /// </summary>
        [TypeConverter(typeof(XSpace.Design.Vector3Converter))]
        public Vector3 CubeSize
        {
            get { return cubeSize; }
        }

        public XAudioTable AudioTable
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the table
                // exists. The inner test stops two threads that both saw null from each creating a
                // table.
                if (audioTable == null)
                {
                    lock (SyncRoot)
                    {
                        if (audioTable == null)
                            audioTable = new XAudioTable(this);
                    }
                }
                return audioTable;
            }
        }

        /// <summary>
        /// The instance itself is the lock object, so outside code that locks the space contends
        /// with these members.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }

        public XAnimationTable AnimationTable
        {
            get
            {
                if (animationTable == null)
                {
                    lock (SyncRoot)
                    {
                        if (animationTable == null)
                        {
                            // Built on the root sprite, so it needs the scene to be attached
                            // already.
                            animationTable = new XAnimationTable(scene.RootSprite);
                            // Animations that give no position start where GetBaltiesPosition
                            // says, i.e. at the current figure's front cube.
                            animationTable.DefaultPositionProvider = new XAnimationTable.DefaultPositionDelegate(GetBaltiesPosition);
                        }
                    }
                }
                return animationTable;
            }
        }

        /// <summary>
        /// Returns the origin when there is no current figure or it is hidden. Otherwise it returns
        /// the Min corner of the cube in front of the figure.
        /// </summary>
        private Vector3 GetBaltiesPosition()
        {
            if (baltie == null || !baltie.Visible)
                return new Vector3(0, 0, 0);

            return Baltie.FrontCube.GetPoint(XRelativePoint.Min);
        }

        public XScene Scene
        {
            get { return scene; }
        }

        /// <summary>
        /// Reads the field directly, so unlike Balties it does not create the default figure. On a
        /// fresh space it reports 0 until Baltie, Balties or Add has been used.
        /// </summary>
        public int BaltiesCount
        {
            get
            {
                if (balties == null)
                    return 0;
                else
                    return balties.Count;
            }
        }

        public Baltie Baltie
        {
            get
            {
                // The first read creates the default figure, which Add makes current. A later read
                // can still return null if the current figure was removed.
                if (defaultBaltieCreated == false)
                    CreateDefaultBaltie();
                return baltie;
            }
            set
            {
                lock (SyncRoot)
                {
                    if (defaultBaltieCreated == false)
                        CreateDefaultBaltie();
                    // The default figure is created before the null check, so even a rejected call
                    // leaves it in place.
                    if (value == null) throw new ArgumentNullException("value");
                    // Only a figure already held by this space can become current; add it first
                    // with Add.
                    if (balties.Contains(value) == false)
                        throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.BaltieNotInSpace"), "value");
                    baltie = value;
                }
            }
        }

        public BaltieCollection Balties
        {
            get
            {
                if (defaultBaltieCreated == false)
                    CreateDefaultBaltie();
                return balties;
            }
        }

        public void Add(Baltie baltie)
        {
            lock (SyncRoot)
            {
                // The default figure goes in before the caller's figure, so on a fresh space the
                // default one becomes current and the new one follows it at index 1.
                if (defaultBaltieCreated == false)
                    CreateDefaultBaltie();
                if (baltie == null) throw new ArgumentNullException("baltie");
                // Duplicates are rejected here; the collection itself does not check for them.
                if (balties.Contains(baltie))
                    throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.BaltieAlreadyInSpace"), "baltie");
                balties.Add(baltie);
                if (this.baltie == null) this.baltie = baltie;
            }
        }

        /// <summary>
        /// Does not create the default figure. Removing the current figure leaves no current
        /// figure; none of the others is picked in its place.
        /// </summary>
        public void Remove(Baltie baltie)
        {
            lock (SyncRoot)
            {
                if (baltie == null) throw new ArgumentNullException("baltie");
                if (balties.Contains(baltie) == false)
                    throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.BaltieNotInSpace"), "baltie");
                // The current figure is cleared before the collection removes it, which in turn
                // detaches it from this space.
                if (this.baltie == baltie)
                    this.baltie = null;
                balties.Remove(baltie);
            }
        }

        /// <summary>
        /// Rendering is paused while the root sprite's direct children are removed. When
        /// clearBalties is false, sprites that Baltie.IsBaltieSprite recognises are kept.
        /// </summary>
        public void Clear(bool clearBalties)
        {
            XSpace.XSpace.BeginPause();
            try
            {
                XSprite.XSpriteCollection spriteList = ((XSprite)this).Sprites;
                lock (spriteList.SyncRoot)
                {
                    // The index moves on only past a kept sprite. After a removal the same
                    // position is read again, so the sprite that follows is not skipped.
                    for (int i = 0; i < spriteList.Count; )
                    {
                        XSprite sprite = spriteList[i];
                        if (clearBalties == true || Baltie.IsBaltieSprite(sprite) == false)
                            sprite.Remove();
                        else
                            ++i;
                    }
                }
            }
            finally
            {
                // Runs in finally so every BeginPause is matched even if a removal throws.
                XSpace.XSpace.EndPause();
            }
        }

        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Places nothing: it only returns the sprite collection of the cell at these indexes.
        /// </summary>
        public XSprite.XSpriteCollection PlaceSprite(int cubeX, int cubeY, int cubeZ)
        {
            BaltieSpaceCube cube = Cubes[cubeX, cubeY, cubeZ];
            return cube.Sprites;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public XSprite PlaceSprite(XSprite sprite, Vector3Int cubeXYZ, XRelativePoint alignPos, float viewRotY, bool clear)
        {
            if (sprite == null)
            {
                if (XExceptionManager.RaiseException)
                    throw new ArgumentNullException("sprite");
                else
                    return null;
            }

            lock (SyncRoot)
            {
                BaltieSpaceCube cube = cubes[cubeXYZ];
                // clear empties the target cell first, and only if it holds something.
                if (clear == true && cube.IsEmpty == false)
                    cube.Clear();
                if (sprite != null)
                {
                    // Detaches the sprite from any previous parent, so placing an already placed
                    // sprite moves it instead of adding it twice.
                    sprite.Remove();
                    XAxisAlignedBox spriteBV;
                    // Animated meshes are updated before their box is read. The box is then taken
                    // into the parent's frame by the sprite's local transformation, all under the
                    // sprite's own lock.
                    lock (sprite.SyncRoot)
                    {
                        if (sprite is XAnimationMeshSprite)
                            ((XAnimationMeshSprite)sprite).UpdateAnimation();

                        spriteBV = sprite.BoundingVolume;
                        spriteBV.Transform(sprite.LocalTransformation);
                    }

                    // Both boxes are turned by the view rotation, the align point is taken on the
                    // turned boxes, and the points are turned back. Min, Max and the other points
                    // are therefore judged as seen from that angle. With viewRotY 0 both matrices
                    // are identity.
                    Matrix rot = Matrix.RotationY(viewRotY);
                    Matrix invrot = Matrix.RotationY(-viewRotY);

                    // The reference cell is Vector3Int.Empty, not the target cell. baseDelta −
                    // alignDelta is therefore an offset that is added to the target cube's
                    // SpacePosition.
                    XAxisAlignedBox cubeBV = GetCubeBoundingVolume();
                    cubeBV.Transform(rot);

                    spriteBV.Transform(rot);

                    Vector3 alignDelta = Vector3.TransformCoordinate(spriteBV.GetPoint(alignPos), invrot);
                    Vector3 baseDelta = Vector3.TransformCoordinate(cubeBV.GetPoint(alignPos), invrot);

                    // Puts the sprite's align point onto the cell's align point. For Center, a
                    // reference centre of (1,1,1) and a sprite box centre of (0,0.5,0) give an
                    // offset of (1,0.5,1).
                    sprite.Position = cube.SpacePosition + (baseDelta - alignDelta);

                    // The sprite joins the scene under the root sprite before the cell records it.
                    scene.RootSprite.Add(sprite);
                    cube.AttachSprite(sprite);
                }
            }

            return sprite;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public XSprite PlaceSprite(XSprite sprite, Vector3Int cubeXYZ, XRelativePoint alignPos, Vector3 offset, float viewRotY, bool clear)
        {
            if (sprite == null)
            {
                if (XExceptionManager.RaiseException)
                    throw new ArgumentNullException("sprite");
                else
                    return null;
            }

            lock (SyncRoot)
            {
                BaltieSpaceCube cube = cubes[cubeXYZ];
                if (clear == true && cube.IsEmpty == false)
                    cube.Clear();
                if (sprite != null)
                {
                    sprite.Remove();
                    XAxisAlignedBox spriteBV;
                    lock (sprite.SyncRoot)
                    {
                        if (sprite is XAnimationMeshSprite)
                            ((XAnimationMeshSprite)sprite).UpdateAnimation();

                        spriteBV = sprite.BoundingVolume;
                        spriteBV.Transform(sprite.LocalTransformation);
                    }

                    Matrix rot = Matrix.RotationY(viewRotY);
                    Matrix invrot = Matrix.RotationY(-viewRotY);

                    XAxisAlignedBox cubeBV = GetCubeBoundingVolume();
                    cubeBV.Transform(rot);

                    spriteBV.Transform(rot);

                    Vector3 alignDelta = Vector3.TransformCoordinate(spriteBV.GetPoint(alignPos), invrot);
                    Vector3 baseDelta = Vector3.TransformCoordinate(cubeBV.GetPoint(alignPos), invrot);

                    sprite.Position = cube.SpacePosition + (baseDelta - alignDelta) + Vector3.TransformCoordinate(offset, invrot);

                    scene.RootSprite.Add(sprite);
                    cube.AttachSprite(sprite);
                }
            }

            return sprite;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public XSprite PlaceSprite(XSprite sprite, Vector3Int cubeXYZ, XRelativePoint alignPos, bool clear)
        {
            // A view rotation of 0 means the alignment uses the unrotated axes.
            return PlaceSprite(sprite, cubeXYZ, alignPos, 0, clear);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public XSprite PlaceSprite(XSprite sprite, Vector3Int cubeXYZ, XRelativePoint alignPos)
        {
            return PlaceSprite(sprite, cubeXYZ, alignPos, 0, false);
        }

        public XSprite PlaceSprite(XSprite sprite, Vector3Int cubeXYZ, bool clear)
        {
            return PlaceSprite(sprite, cubeXYZ, XRelativePoint.Center, clear);
        }

        public XSprite PlaceSprite(XSprite sprite, Vector3Int cubeXYZ)
        {
            return PlaceSprite(sprite, cubeXYZ, XRelativePoint.Center);
        }

        public XSprite PlaceSprite(XSprite sprite, int cubeX, int cubeY, int cubeZ, bool clear)
        {
            return PlaceSprite(sprite, new Vector3Int(cubeX, cubeY, cubeZ), XRelativePoint.Center, 0, clear);
        }

        public XSprite PlaceSprite(XSprite sprite, int cubeX, int cubeY, int cubeZ)
        {
            return PlaceSprite(sprite, new Vector3Int(cubeX, cubeY, cubeZ), XRelativePoint.Center, 0, false);
        }

        /// <summary>
        /// The two indexes are X and Z; the sprite goes into layer Y = 0.
        /// </summary>
        public XSprite PlaceSprite(XSprite sprite, int cubeX, int cubeZ)
        {
            return PlaceSprite(sprite, new Vector3Int(cubeX, 0, cubeZ), XRelativePoint.Center);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public XSprite PlaceSprite([LiteralType("Model")]string modelName, Vector3Int cubeXYZ)
        {
            if (modelName == null)
            {
                if (XExceptionManager.RaiseException)
                    throw new ArgumentNullException("modelName");
                else
                    return null;
            }

            return PlaceSprite(Baltie.GetModel(modelName).CreateSprite(), cubeXYZ, XRelativePoint.Center);
        }

        /// <summary>
        /// Marked DefaultMethod; takes the three cell indexes and centres the new sprite.
        /// </summary>
        [DefaultMethod]
        public XSprite PlaceSprite([LiteralType("Model")]string modelName, int cubeX, int cubeY, int cubeZ)
        {
            if (modelName == null)
            {
                if (XExceptionManager.RaiseException)
                    throw new ArgumentNullException("modelName");
                else
                    return null;
            }

            return PlaceSprite(Baltie.GetModel(modelName).CreateSprite(), new Vector3Int(cubeX, cubeY, cubeZ), XRelativePoint.Center);
        }

        public XSprite PlaceSprite([LiteralType("Model")]string modelName, int cubeX, int cubeZ)
        {
            if (modelName == null)
            {
                if (XExceptionManager.RaiseException)
                    throw new ArgumentNullException("modelName");
                else
                    return null;
            }

            return PlaceSprite(Baltie.GetModel(modelName).CreateSprite(), new Vector3Int(cubeX, 0, cubeZ), XRelativePoint.Center);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Vector3 GetCubePoint(Vector3Int cubeXYZ, XRelativePoint point)
        {
            Vector3 result = new Vector3(cubeXYZ.X * cubeSize.X, cubeXYZ.Y * cubeSize.Y, cubeXYZ.Z * cubeSize.Z);
            switch (point & XRelativePoint.XCenter)
            {
                case XRelativePoint.XCenter: result.X += cubeSize.X / 2; break;
                case XRelativePoint.XMax: result.X += cubeSize.X; break;
            }
            switch (point & XRelativePoint.YCenter)
            {
                case XRelativePoint.YCenter: result.Y += cubeSize.Y / 2; break;
                case XRelativePoint.YMax: result.Y += cubeSize.Y; break;
            }
            switch (point & XRelativePoint.ZCenter)
            {
                case XRelativePoint.ZCenter: result.Z += cubeSize.Z / 2; break;
                case XRelativePoint.ZMax: result.Z += cubeSize.Z; break;
            }
            return result;
        }

        public Vector3 GetCubePoint(int cubeX, int cubeY, int cubeZ, XRelativePoint point)
        {
            return GetCubePoint(new Vector3Int(cubeX, cubeY, cubeZ), point);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public XAxisAlignedBox GetCubeBoundingVolume(Vector3Int cubeXYZ)
        {
            return new XAxisAlignedBox(GetCubePoint(cubeXYZ, XRelativePoint.Min), GetCubePoint(cubeXYZ, XRelativePoint.Max));
        }

        /// <summary>
        /// The box of the reference cell Vector3Int.Empty; the PlaceSprite routines measure
        /// alignment offsets against it.
        /// </summary>
        public XAxisAlignedBox GetCubeBoundingVolume()
        {
            return new XAxisAlignedBox(GetCubePoint(Vector3Int.Empty, XRelativePoint.Min), GetCubePoint(Vector3Int.Empty, XRelativePoint.Max));
        }

        /// <summary>
        /// The flag is set before Add because Add itself calls this method. Without that, the
        /// nested call would recurse forever. Monitor locks are re-entrant, so the nested lock on
        /// SyncRoot does not block.
        /// </summary>
        private void CreateDefaultBaltie()
        {
            lock (SyncRoot)
            {
                if (defaultBaltieCreated == false)
                {
                    defaultBaltieCreated = true;
                    Add(new Baltie());
                }
            }
        }

        /// <summary>
        /// Static, so FromFile can convert with DefaultCubeSize before any space exists. Floor,
        /// unlike a cast, rounds negative values down: with size 2, x = -0.5 gives cell -1 and x =
        /// 3.9 gives cell 1. A point exactly on a boundary such as x = 2.0 belongs to the upper
        /// cell, 1.
        /// </summary>
        private static Vector3Int PositionToCubePosition(Vector3 cubeSize, Vector3 xyz)
        {
            return new Vector3Int(
                (int)Math.Floor(xyz.X / cubeSize.X),
                (int)Math.Floor(xyz.Y / cubeSize.Y),
                (int)Math.Floor(xyz.Z / cubeSize.Z));
        }

        [DefaultMethod]
        public Vector3Int PositionToCubePosition(float x, float y, float z)
        {
            return PositionToCubePosition(new Vector3(x, y, z));
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Vector3Int PositionToCubePosition(Vector3 xyz)
        {
            return PositionToCubePosition(cubeSize, xyz);
        }

        /// <summary>
        /// Each single-axis helper converts a vector that is zero on the other axes and keeps just
        /// the one component.
        /// </summary>
        public int PositionXToCubePositionX(float x)
        {
            return PositionToCubePosition(new Vector3(x, 0, 0)).X;
        }

        public int PositionYToCubePositionY(float y)
        {
            return PositionToCubePosition(new Vector3(0, y, 0)).Y;
        }

        public int PositionZToCubePositionZ(float z)
        {
            return PositionToCubePosition(new Vector3(0, 0, z)).Z;
        }

        /// <summary>
        /// Returns the cell's lower boundary on that axis; with size 2, cubeX 3 gives 6.
        /// </summary>
        public float CubePositionXToPositionX(int cubeX)
        {
            return CubePositionToPosition(new Vector3Int(cubeX, 0, 0)).X;
        }

        public float CubePositionYToPositionY(int cubeY)
        {
            return CubePositionToPosition(new Vector3Int(0, cubeY, 0)).Y;
        }

        public float CubePositionZToPositionZ(int cubeZ)
        {
            return CubePositionToPosition(new Vector3Int(0, 0, cubeZ)).Z;
        }

        public Vector3 CubePositionToPosition(int cubeX, int cubeY, int cubeZ)
        {
            return CubePositionToPosition(new Vector3Int(cubeX, cubeY, cubeZ));
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Vector3 CubePositionToPosition(Vector3Int cubeXYZ)
        {
            return GetCubePoint(cubeXYZ, XRelativePoint.Min);
        }

        public BaltieSpaceCubes Cubes
        {
            get { return cubes; }
        }

        /// <summary>
        /// Lets the space be used wherever an XSprite is expected, standing for its root sprite;
        /// several members here rely on this. It fails if no scene is attached yet.
        /// </summary>
        public static implicit operator XSprite(BaltieSpace space)
        {
            if (space == null) throw new ArgumentNullException("space");
            return space.scene.RootSprite;
        }

        /// <summary>
        /// The name is kept on the root sprite rather than in a field of its own.
        /// </summary>
        public string Name
        {
            get { return ((XSprite)this).Name; }
            set { ((XSprite)this).Name = value; }
        }

        /// <summary>
        /// Puts back a sprite whose last cell belongs to this space. It is reparented under the
        /// root sprite, attached to that cell again and registered as conjured there. Otherwise it
        /// throws InvalidOperationException. The same instance is returned.
        /// </summary>
        public XSprite Reconjure(XSprite sprite)
        {
            if (sprite == null)
                throw new ArgumentNullException("sprite");

            BaltieSpaceCube lastCube = BaltieSpaceCube.GetLastCube(sprite);
            if (lastCube == null || lastCube.Space != this)
                throw new InvalidOperationException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie.SpriteNotInSpace"));
            sprite.Remove();
            ((XSprite)this).Add(sprite);
            lastCube.AttachSprite(sprite);
            lastCube.RegisterAsConjured(sprite);
            return sprite;
        }

        /// <summary>
        /// Builds a space from a scene file. The reader gets loadAsScene false and loadBalties
        /// true, and the scene is attached only after the figure sprites have been taken out of it.
        /// </summary>
        public static BaltieSpace FromFile(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");

            BaltieSpace bsp = new BaltieSpace(DefaultCubeSize, 0);

            XScene newscene = XScene.FromFile(fileName, new BaltieSpaceSceneReader(bsp, false, true));

            XSprite.XSpriteCollection spriteMembers = newscene.RootSprite.Sprites;
            List<Baltie> convertedList = new List<Baltie>(spriteMembers.Count);
            for (int i = 0; i < spriteMembers.Count; i++)
            {
                XSprite member = spriteMembers[i];

                // Top-level sprites whose names start with the Baltie type's full name are figures
                // saved as plain sprites. They are rebuilt as Baltie objects, and the sprites are
                // then removed and disposed.
                if (member.Name.StartsWith(typeof(Baltie).FullName))
                {
                    Vector3 axis = Vector3.Empty;
                    float angle = 0;

                    Quaternion.ToAxisAngle(member.Orientation, ref axis, ref angle);

                    // The axis-angle result is turned into a signed rotation about +Y: axis
                    // (0,-1,0) with angle 1.2 becomes -1.2.
                    if (axis.Y < 0) angle = -angle;

                    // The figure gets the default colour, and its cell comes from the sprite's
                    // position measured with DefaultCubeSize.
                    convertedList.Add(new Baltie(member.Name, Baltie.DefaultColor,
                        PositionToCubePosition(DefaultCubeSize, member.Position), member.Visible, angle));
                    member.Remove();
                    member.Dispose();
                    // Reads the same position again after the removal, so the next sprite is not
                    // skipped.
                    --i;
                }
            }

            // The cubes are rooted at the loaded scene's root sprite, which by now holds no figure
            // sprites.
            bsp.AttachScene(newscene);
            // The first loaded figure, or a new one if the file has none, is added first so that
            // it becomes the current figure; it stands in for the default figure, so Add creates
            // no other one.
            bsp.defaultBaltieCreated = true;
            bsp.Add(convertedList.Count > 0 ? convertedList[0] : new Baltie());

            // The remaining figures are added in file order after the first one.
            for (int i = 1; i < convertedList.Count; ++i)
            {
                bsp.Add(convertedList[i]);
            }

            return bsp;
        }

        /// <summary>
        /// The short overloads default to loading no figures and to showing errors in a dialog
        /// rather than throwing.
        /// </summary>
        public bool LoadScene(string fileName, bool loadBalties)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");
            return LoadScene(fileName, loadBalties, false);
        }

        public bool LoadScene(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");
            return LoadScene(fileName, false);
        }

        public bool LoadScene(int sceneId, bool loadBalties)
        {
            return LoadScene(sceneId, loadBalties, false);
        }

        public bool LoadScene(int sceneId)
        {
            return LoadScene(sceneId, false);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool LoadScene(int sceneId, bool loadBalties, bool throwIfException, params IXSceneExtensionReader[] readers)
        {
            // The scene id is turned into a file name by XScene.FormatSceneFileName.
            return LoadScene(XScene.FormatSceneFileName(sceneId), loadBalties, throwIfException, readers);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool LoadScene(string fileName, bool loadBalties, bool throwIfException, params IXSceneExtensionReader[] readers)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");

            XSpace.XSpace.BeginPause();

            try
            {
                string origFileName = fileName;
                // The name is resolved through the resource locator; the error message reports the
                // name as the caller gave it.
                fileName = XFileResourceLocator.FindFile(fileName);
                if (File.Exists(fileName) == false) throw new XRtlException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.SceneFileNotFound"), origFileName);

                lock (SyncRoot)
                {
                    // Same lock order as SaveScene, space first and then collection, so the two
                    // cannot deadlock against each other. Reading Balties also creates the default
                    // figure if it does not exist yet.
                    lock (Balties.SyncRoot)
                    {
                        XSprite tempParentSprite = this;
                        Baltie2DSceneFakeReader fake2Dreader = new Baltie2DSceneFakeReader(fileName);
                        // This space's reader and the 2D check go in front of the caller's
                        // readers. The file is parsed into a temporary scene while the cube data
                        // is read straight into this space's cubes.
                        XScene tempScene = XScene.FromFile(fileName, (IXSceneExtensionReader[])XCollectionUtility.InsertElements(typeof(IXSceneExtensionReader), readers, 0,
                            new BaltieSpaceSceneReader(this, true, loadBalties), fake2Dreader));
                        // Always takes the first remaining child, moving each one under this
                        // space's root, until the temporary root is empty.
                        while (tempScene.RootSprite.Sprites.Count > 0)
                        {
                            XSprite sprite = tempScene.RootSprite.Sprites[0];
                            sprite.Remove();
                            tempParentSprite.Add(sprite);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                if (throwIfException) throw;
                new XRtlExceptionDialog().ShowDialog(ex);
                return false;
            }
            finally
            {
                // Runs even when the exception is rethrown, so the pause never stays in force.
                XSpace.XSpace.EndPause();
            }

            return true;
        }


        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool SaveScene(Stream stream, bool throwIfException, params IXSceneExtensionWriter[] writers)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            try
            {
                lock (SyncRoot)
                {
                    lock (Balties.SyncRoot)
                    {
                        scene.Save(stream, (IXSceneExtensionWriter[])XCollectionUtility.InsertElements(typeof(IXSceneExtensionWriter), writers, 0, this));
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                if (throwIfException) throw;
                new XRtlExceptionDialog().ShowDialog(ex);
                return false;
            }

            return true;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool SaveScene(int sceneId, [DefaultValue(true)] bool askOverwrite, bool throwIfException, params IXSceneExtensionWriter[] writers)
        {
            // The scene id becomes a file name and the call goes to the string overload.
            return SaveScene(XScene.FormatSceneFileName(sceneId), askOverwrite, throwIfException, writers);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool SaveScene(int sceneId, bool throwIfException, params IXSceneExtensionWriter[] writers)
        {
            return SaveScene(XScene.FormatSceneFileName(sceneId), true, throwIfException, writers);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool SaveScene(string fileName, bool throwIfException, params IXSceneExtensionWriter[] writers)
        {
            return SaveScene(fileName, true, throwIfException, writers);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool SaveScene(string fileName, [DefaultValue(true)] bool askOverwrite, bool throwIfException, params IXSceneExtensionWriter[] writers)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");

            try
            {
                lock (SyncRoot)
                {
                    lock (Balties.SyncRoot)
                    {
                        if (askOverwrite == false || File.Exists(fileName) == false || MessageBox.Show(string.Format(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.SaveAsScene"), fileName), AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.SaveAsSceneCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            scene.Save(fileName, (IXSceneExtensionWriter[])XCollectionUtility.InsertElements(typeof(IXSceneExtensionWriter), writers, 0, this));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                if (throwIfException) throw;
                new XRtlExceptionDialog().ShowDialog(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// These short overloads ask before overwriting unless told not to, and show errors in a
        /// dialog instead of throwing.
        /// </summary>
        public bool SaveScene(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");
            return SaveScene(fileName, true, false);
        }

        public bool SaveScene(string fileName, [DefaultValue(true)] bool askOverwrite)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");
            return SaveScene(fileName, askOverwrite, false);
        }

        public bool SaveScene(int sceneId)
        {
            return SaveScene(sceneId, true, false);
        }

        public bool SaveScene(int sceneId, [DefaultValue(true)] bool askOverwrite)
        {
            return SaveScene(sceneId, askOverwrite, false);
        }

        [CLSCompliant(false)]
        public MELMEREN.DirectX.DirectMusic.MusicSegmentState PlaySound(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");

            try
            {
                string origFileName = fileName;
                fileName = XFileResourceLocator.FindFile(fileName);
                if (File.Exists(fileName) == false) throw new XRtlException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.SoundFileNotFound"), origFileName);

                if (MELMEREN.DirectX.DirectMusic.Audio.IsInitialized == false)
                    return null;
                DirectX.DirectMusic.MusicSegment sound = new DirectX.DirectMusic.MusicSegment(fileName);
                return sound.Play();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                new XRtlExceptionDialog().ShowDialog(ex);
                return null;
            }
        }

        /// <summary>
        /// Same lookup and error handling as PlaySound, but it opens the file through
        /// XAudioController and has no audio-initialisation check.
        /// </summary>
        public XAudioController PlayAudio(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException("fileName");

            try
            {
                string origFileName = fileName;
                fileName = XFileResourceLocator.FindFile(fileName);
                if (File.Exists(fileName) == false) throw new XRtlException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.SoundFileNotFound"), origFileName);

                return XAudioController.Open(fileName, true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                new XRtlExceptionDialog().ShowDialog(ex);
                return null;
            }
        }

        #region IXSceneExtensionWriter Members

        /// <summary>
        /// Writes one element named after this type, with the cube data first and then a Balties
        /// element holding each figure. BaltieSpaceSceneReader reads them in that same order, so
        /// the order must stay in step with it. Enumerating Balties creates the default figure if
        /// there is none yet.
        /// </summary>
        void IXSceneExtensionWriter.WriteExtensions(XScene scene, XmlWriter writer)
        {
            lock (SyncRoot)
            {
                writer.WriteStartElement(SceneExtensionTag);
                cubes.XmlWrite(scene, writer);
                writer.WriteStartElement("Balties");
                foreach (Baltie baltie in Balties)
                {
                    baltie.XmlWrite(scene, writer);
                }
                writer.WriteEndElement(); //end of Balties
                writer.WriteEndElement();
            }
        }

        #endregion

        /// <summary>
        /// Holds the figures and keeps each one's space link in step with its membership. The
        /// completion hooks set it on insert and clear it on removal. Every public member locks the
        /// collection itself.
        /// </summary>
        public class BaltieCollection : IList
        {
            private BaltieSpace space;

            private List<Baltie> list = new List<Baltie>();

            internal BaltieCollection(BaltieSpace space)
            {
                if (space == null) throw new ArgumentNullException("space");
                this.space = space;
            }

            public Baltie this[int index]
            {
                get
                {
                    lock (SyncRoot)
                        return list[index];
                }
                set
                {
                    lock (SyncRoot)
                    {
                        if (value == null) throw new ArgumentNullException("value");

                        // The figure being replaced is read through the indexer, so a bad index
                        // throws before any hook runs.
                        Baltie oldValue = this[index];
                        OnSet(index, oldValue, value);
                        list[index] = value;
                        // The new figure is linked to the space before the old one is unlinked.
                        OnSetComplete(index, oldValue, value);
                    }
                }
            }

            public int Add(Baltie value)
            {
                if (value == null) throw new ArgumentNullException("value");

                lock (SyncRoot)
                {
                    // The index is not known before the add, so OnInsert receives -1. The real
                    // index is the count taken just before list.Add.
                    OnInsert(-1, value);
                    int index = list.Count;
                    list.Add(value);
                    OnInsertComplete(index, value);
                    return index;
                }
            }

            public int IndexOf(Baltie value)
            {
                lock (SyncRoot)
                    return list.IndexOf(value);
            }

            public void Insert(int index, Baltie value)
            {
                if (value == null) throw new ArgumentNullException("value");

                lock (SyncRoot)
                {
                    OnInsert(index, value);
                    list.Insert(index, value);
                    OnInsertComplete(index, value);
                }
            }

            public void Remove(Baltie value)
            {
                if (value == null) throw new ArgumentNullException("value");

                lock (SyncRoot)
                {
                    // Removal by value passes -1 to both hooks; list.Remove drops only the first
                    // matching entry.
                    OnRemove(-1, value);
                    list.Remove(value);
                    OnRemoveComplete(-1, value);
                }
            }

            public bool Contains(Baltie value)
            {
                lock (SyncRoot)
                    return list.Contains(value);
            }

            /// <summary>
            /// Linear search that returns the first figure whose name equals name, or null when
            /// none matches. It reads through the indexer, re-entering the lock it already holds.
            /// </summary>
            public Baltie Find(string name)
            {
                lock (SyncRoot)
                {
                    for (int i = 0, count = Count; i < count; ++i)
                    {
                        if (this[i].Name == name)
                            return this[i];
                    }
                    return null;
                }
            }

            protected virtual void OnInsert(int index, object value)
            {
            }

            protected virtual void OnInsertComplete(int index, object value)
            {
                ((Baltie)value).SetSpace(space);
            }

            protected virtual void OnRemove(int index, object value)
            {
            }

            protected virtual void OnRemoveComplete(int index, object value)
            {
                ((Baltie)value).SetSpace(null);
            }

            protected virtual void OnSet(int index, object oldValue, object newValue)
            {
                OnRemove(index, oldValue);
                OnInsert(index, newValue);
            }

            protected virtual void OnSetComplete(int index, object oldValue, object newValue)
            {
                OnInsertComplete(index, newValue);
                OnRemoveComplete(index, oldValue);
            }

            /// <summary>
            /// Removes from the end one at a time so each figure goes through the removal hooks and
            /// loses its space link. Clear's list.Clear then finds the list already empty.
            /// </summary>
            protected virtual void OnClear()
            {
                while (list.Count > 0)
                {
                    int index = list.Count - 1;
                    object oldValue = list[index];
                    OnRemove(index, oldValue);
                    list.RemoveAt(index);
                    OnRemoveComplete(index, oldValue);
                }
            }

            protected virtual void OnClearComplete()
            {
            }

            /// <summary>
            /// Guards the object-typed IList members before they cast. A null value also fails the
            /// is test, so those members throw ArgumentException for null, not
            /// ArgumentNullException.
            /// </summary>
            protected virtual void OnValidate(object value)
            {
                if (value is Baltie == false) throw new ArgumentException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieCollection.ValueNotBaltieType"), "value");
            }

            #region IList Members

            public bool IsReadOnly
            {
                get { return false; }
            }

            object IList.this[int index]
            {
                get
                {
                    return this[index];
                }
                set
                {
                    lock (SyncRoot)
                    {
                        OnValidate(value);
                        this[index] = (Baltie)value;
                    }
                }
            }

            public void RemoveAt(int index)
            {
                lock (SyncRoot)
                {
                    Baltie oldValue = this[index];
                    OnRemove(index, oldValue);
                    list.RemoveAt(index);
                    OnRemoveComplete(index, oldValue);
                }
            }

            public Baltie[] ToArray()
            {
                lock (SyncRoot)
                    return list.ToArray();
            }

            void IList.Insert(int index, object value)
            {
                lock (SyncRoot)
                {
                    OnValidate(value);
                    Insert(index, (Baltie)value);
                }
            }

            void IList.Remove(object value)
            {
                lock (SyncRoot)
                {
                    OnValidate(value);
                    Remove((Baltie)value);
                }
            }

            bool IList.Contains(object value)
            {
                lock (SyncRoot)
                {
                    OnValidate(value);
                    return Contains((Baltie)value);
                }
            }

            public void Clear()
            {
                lock (SyncRoot)
                {
                    OnClear();
                    list.Clear();
                    OnClearComplete();
                }
            }

            int IList.IndexOf(object value)
            {
                lock (SyncRoot)
                {
                    OnValidate(value);
                    return IndexOf((Baltie)value);
                }
            }

            int IList.Add(object value)
            {
                lock (SyncRoot)
                {
                    OnValidate(value);
                    return Add((Baltie)value);
                }
            }

            #endregion

            #region ICollection Members

            public bool IsFixedSize
            {
                get { return false; }
            }

            /// <summary>
            /// Reports true because every member takes the collection's own lock.
            /// </summary>
            public bool IsSynchronized
            {
                get { return true; }
            }

            public int Count
            {
                get
                {
                    lock (SyncRoot)
                        return list.Count;
                }
            }

            public void CopyTo(Array array, int index)
            {
                if (array == null) throw new ArgumentNullException("array");

                lock (SyncRoot)
                    ((ICollection)list).CopyTo(array, index);
            }

            /// <summary>
            /// Inserts at consecutive positions from index onward, shifting the target's later
            /// items to the right. Through the target's insert hook, each copied figure is linked
            /// to the target's space.
            /// </summary>
            public void CopyTo(BaltieCollection collection, int index)
            {
                if (collection == null) throw new ArgumentNullException("collection");

                int i = 0;

                lock (SyncRoot)
                {
                    foreach (Baltie baltie in this)
                    {
                        collection.Insert(index + i++, baltie);
                    }
                }
            }

            public object SyncRoot
            {
                get { return this; }
            }

            #endregion

            #region IEnumerable Members

            /// <summary>
            /// The lock is held only while the enumerator is created, not while it is walked. A
            /// change to the list during a foreach therefore makes the List enumerator throw
            /// InvalidOperationException.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                lock (SyncRoot)
                    return list.GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// Makes LoadScene reject a scene file written for a 2D area, with a message naming the
        /// file. For every other tag it returns false, so other readers still get their turn.
        /// </summary>
        public class Baltie2DSceneFakeReader : IXSceneExtensionReader
        {
            private string fileName;

            public Baltie2DSceneFakeReader(string fileName)
            {
                this.fileName = fileName;
            }

            #region IXSceneExtensionReader Members

            bool IXSceneExtensionReader.ReadExtension(string tag, XScene scene, XmlReader reader)
            {
                if (tag == Baltie2D.Baltie2DArea.SceneExtensionTag)
                    throw new XRtlException(string.Format(CultureInfo.CurrentUICulture,
                        AssemblyResources.GetString(CultureInfo.CurrentUICulture, "BaltieSpace.No3DScene"), fileName));
                return false;
            }

            #endregion
        }

        /// <summary>
        /// Reads the extension element that WriteExtensions produces, feeding the cube data to the
        /// target space's cubes.
        /// </summary>
        private class BaltieSpaceSceneReader : IXSceneExtensionReader
        {
            protected BaltieSpace baltieSpace;
            protected bool loadAsScene;
            protected bool loadBalties;

            public BaltieSpaceSceneReader(BaltieSpace baltieSpace, bool loadAsScene, bool loadBalties)
            {
                this.baltieSpace = baltieSpace;
                this.loadAsScene = loadAsScene;
                this.loadBalties = loadBalties;
            }

            #region IXSceneExtensionReader Members

            public object SyncRoot
            {
                get { return this; }
            }

            /// <summary>
            /// Claims only this space's tag. It reads the start element, lets the cubes read their
            /// part, then moves past the Balties element. Its content is skipped whether or not
            /// loadBalties is set, and an empty element is simply read past.
            /// </summary>
            public bool ReadExtension(string tag, XScene scene, XmlReader reader)
            {
                lock (SyncRoot)
                {
                    if (tag == SceneExtensionTag)
                    {
                        reader.ReadStartElement();
                        baltieSpace.cubes.XmlRead(scene, reader);
                        if (reader.IsStartElement("Balties"))
                        {
                            if (reader.IsEmptyElement == false)
                            {
                                if (loadBalties)
                                {
                                    reader.Skip();
                                }
                                else
                                {
                                    reader.Skip();
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                        // The closing tag is consumed only if the reader is on an end element, so
                        // the next extension begins at a clean position.
                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            reader.ReadEndElement();
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            #endregion
        }
    }
}
