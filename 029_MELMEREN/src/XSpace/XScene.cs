/*
 * Saves a tree of sprites to an XML scene document and reads it back, and builds and parses scene
 * file names of the form base.id.extension. Saving walks the sprite tree and gives each distinct
 * model or file resource a number in a temporary save table. It then writes a Models list from
 * that table, writes each sprite not marked non-persistent with a reference to its model number,
 * and ends with an Extensions section filled by writers and by retained raw XML. Loading reverses
 * this: a temporary load table maps the model numbers in Models to models or file locations, and
 * each sprite element is rebuilt from it. Sprite ids live in two hashtables kept in step under one
 * lock, and ids read from a file must be registered before any id is generated.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MELMEREN.XUtility;
using RENSANIA;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// A scene is made up of primarily sprites. Scenes can be loaded from and saved to disk.
    /// A scene can represent e.g. a game level.
    /// </summary>
    public class XScene : XDisposableObject, ICloneable
    {
        /// <summary>
        /// The default extension, appended right after the scene id: base name "Demo" and id 3 give
        /// "Demo.3.sgpsc".
        /// </summary>
        public const string FileNameExtension = ".sgpsc";

        /// <summary>
        /// Gets the default scene file name for the default scene with the specified scene Id.
        /// The default scene's file name matches the application's executable file name,
        /// not including file extensions, if a project name is not specified with
        /// XFileResourceLocator. Otherwise the project name is used. In either case the
        /// method appends ".<c>id</c>" after the initial file name (not including path) and
        /// before the .sgpsc extension.
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public static string GetDefaultSceneFileName(int sceneId)
        {
            // The project is used only when both ProjectFolder and ProjectName are set; otherwise
            // the app folder and exe name are used. Unlike FormatSceneFileName, this does not
            // search for an existing file and does not check the id's sign. Example: project
            // "Demo" in folder F with sceneId 2 gives F combined with "Demo.2.sgpsc".
            if (XFileResourceLocator.ProjectFolder != null && XFileResourceLocator.ProjectName != null)
            {
                return Path.Combine(XFileResourceLocator.ProjectFolder,
                    string.Format(CultureInfo.InvariantCulture,
                    "{0}.{1}{2}", XFileResourceLocator.ProjectName, sceneId, FileNameExtension));
            }
            return Path.Combine(XFileResourceLocator.AppFolder,
                string.Format(CultureInfo.InvariantCulture,
                "{0}.{1}{2}", XFileResourceLocator.AppExeName, sceneId, FileNameExtension));
        }

        /// <summary>
        /// Searches all reasonable candidates for a scene file name.
        /// </summary>
        /// <param name="sceneId"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static string FormatSceneFileName(int sceneId, string extension)
        {
            // Candidates are tried in order: the exe name, then the project name, then the fixed
            // "MELMEREN" name. The first one that FindFile resolves wins.
            string scenefile = XFileResourceLocator.AppExeName;
            scenefile = FormatSceneFileName(scenefile, sceneId, extension);
            // FindFile yields null when the candidate cannot be resolved; any other result is
            // returned as found.
            string fullscenefile = XFileResourceLocator.FindFile(scenefile);
            if (fullscenefile != null)
                return fullscenefile;

            // The project-name candidate is only tried when a project name is set.
            if (XFileResourceLocator.ProjectName != null)
            {
                scenefile = XFileResourceLocator.ProjectName;
                scenefile = FormatSceneFileName(scenefile, sceneId, extension);
                fullscenefile = scenefile;
                fullscenefile = XFileResourceLocator.FindFile(fullscenefile);
                if (fullscenefile != null)
                    return fullscenefile;
            }

            // A fixed base name is the last candidate searched.
            scenefile = "MELMEREN";
            scenefile = FormatSceneFileName(scenefile, sceneId, extension);
            fullscenefile = scenefile;
            fullscenefile = XFileResourceLocator.FindFile(fullscenefile);
            if (fullscenefile != null)
                return fullscenefile;

            // Not found. Return something artificial.
            if (XFileResourceLocator.ProjectName != null)
                return FormatSceneFileName(XFileResourceLocator.ProjectName, sceneId, extension);
            else
                return FormatSceneFileName(XFileResourceLocator.AppExeName, sceneId, extension);
        }

        /// <summary>
        /// Formats a scene file name.
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public static string FormatSceneFileName(int sceneId)
        {
            // Searches only for the new-style name base.id.sgpsc, not for classic .S1-style names.
            return FormatSceneFileName(sceneId, FileNameExtension);
        }

        /// <summary>
        /// Formats a scene file name.
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public static string FormatSceneFileName(string projectName, int sceneId)
        {
            return FormatSceneFileName(projectName, sceneId, FileNameExtension);
        }

        /// <summary>
        /// The id is written with the invariant culture, and the extension is appended as given.
        /// Example: ("Demo", 4, ".sgpsc") gives "Demo.4.sgpsc".
        /// </summary>
        public static string FormatSceneFileName(string projectName, int sceneId, string extension)
        {
            if (sceneId < 0)
                throw new ArgumentOutOfRangeException("sceneId", sceneId, "Common.Positive0ValueError");
            if (projectName == null)
                throw new ArgumentNullException("projectName");
            return string.Format("{0}.{1}{2}",
                projectName, sceneId.ToString(CultureInfo.InvariantCulture), extension);
        }

        /// <summary>
        /// Recognizes two layouts. On a match it returns true; otherwise it returns false with
        /// sceneId 0. baseName and extension are set from Path in either case.
        /// </summary>
        public static bool ParseSceneName(string fileName, out string baseName, out int sceneId, out string extension)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            extension = Path.GetExtension(fileName);
            baseName = Path.GetFileNameWithoutExtension(fileName);

            // Classic scene extension .S1, .S2, etc.
            int i;
            // Classic layout: for "Level.S12" the extension is ".S12", the text after ".S" parses
            // to 12, and baseName stays "Level". ToUpper lets ".s12" match too. An empty extension
            // fails StartsWith, so Substring(2) is never reached.
            if (extension.ToUpper().StartsWith(".S") && int.TryParse(extension.Substring(2), out i))
            {
                sceneId = i;
                return true;
            }


            // New scene extension .sgpsc.1, .sgpsc.2, etc.
            string rawExtension = Path.GetExtension(baseName);
            // Second layout: for "Level.7.sgpsc", baseName is "Level.7" and its own extension ".7"
            // is stripped of the dot here, leaving "7". The outer extension itself is not checked,
            // so any final extension is accepted.
            if (rawExtension.Length > 0)
                rawExtension = rawExtension.Substring(1);
            double d;
            // NumberStyles.Integer allows an optional sign and surrounding whitespace but no
            // decimal point or thousands separator; the double is then truncated to int.
            if (double.TryParse(rawExtension, NumberStyles.Integer, CultureInfo.InvariantCulture, out d))
            {
                sceneId = (int)d;
                // The numeric part is dropped from baseName, so "Level.7.sgpsc" yields baseName
                // "Level", sceneId 7 and extension ".sgpsc".
                baseName = Path.GetFileNameWithoutExtension(baseName);
                return true;
            }

            // Anything else
            sceneId = 0;
            return false;
        }

        /// <summary>
        /// Set when GetSpriteId generates a new id, and reset only by ClearSpriteIdTable. While it
        /// is set, SetSpriteId throws, so every id taken from a file must be registered before any
        /// id is generated.
        /// </summary>
        bool spriteIdGenerated = false;


        /// <summary>
        /// A container whose children are the scene's top-level sprites. Save writes only those
        /// children, never the root element itself, and FromFile adds loaded sprites under it.
        /// </summary>
        public XSprite RootSprite
        {
            get { return rootSprite; }
        }

        /// <summary>
        /// Taken from the file's Version attribute, or CurrentVersion when the attribute is absent
        /// or the scene is new. Save writes it back unchanged.
        /// </summary>
        public Version FormatVersion
        {
            get { return this.version; }
        }

        /// <summary>
        /// Tries the animation mesh loader first and falls back to a plain mesh after any other
        /// failure. Thread abort and interrupt exceptions are rethrown, so a stopping thread is not
        /// treated as a load failure. If the fallback fails too, its exception reaches the caller.
        /// </summary>
        protected static object LoadMesh(IXResourceLocation location)
        {
            if (location == null)
                throw new ArgumentNullException("location");
            try
            {
                // Try to create an animation mesh first.
                return XSpace.CreateAnimationMesh(location, XMaterialCullMode.Unspecified);
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Logged as nonfatal, after which execution continues to the plain mesh loader
                // below.
                ErrorReportingLogger.ReportNonfatalException(ex);
            }
            // If the animation load failed, create just a regular mesh.
            return XSpace.CreateMesh(location, XMaterialCullMode.Unspecified);
        }

        /// <summary>
        /// An empty name is rejected the same way as null. Otherwise the name is resolved through
        /// FindFile before it is wrapped in a file resource location.
        /// </summary>
        protected static object LoadMesh(string fileName)
        {
            if (fileName == null || fileName.Length == 0)
                throw new ArgumentNullException("fileName");
            fileName = XFileResourceLocator.FindFile(fileName);
            return LoadMesh(new XFileResourceLocation(fileName));
        }

        /// <summary>
        /// Accepts only an XAnimationMesh or an XMaterialMesh, the two kinds LoadMesh is meant to
        /// yield, and picks the matching sprite type. Anything else is rejected with
        /// InvalidCallException.
        /// </summary>
        protected static XSprite CreateSprite(object mesh)
        {
            if (mesh == null)
                throw new ArgumentNullException("mesh");
            if (!(mesh is XAnimationMesh) && !(mesh is XMaterialMesh))
                throw new Microsoft.DirectX.Direct3D.InvalidCallException("mesh");
            XSprite sprite;
            if (mesh is XAnimationMesh)
                sprite = new XAnimationMeshSprite((XAnimationMesh)mesh);
            else
                sprite = new XMeshSprite((XMaterialMesh)mesh);
            return sprite;
        }

        /// <summary>
        /// A plain sprite with no model. ReadSprite uses it for elements named with XSprite's full
        /// type name that carry no ModelId.
        /// </summary>
        protected static XSprite CreateSprite()
        {
            return new XSprite();
        }

        /// <summary>
        /// Setting false makes SaveSprite and GenerateSaveIds skip the sprite and its whole
        /// subtree. True, or no attribute at all, leaves it saved.
        /// </summary>
        public static void SetPersistent(XSprite sprite, bool value)
        {
            if (sprite == null)
                throw new ArgumentNullException("sprite");
            sprite.Attributes[PersistentAttribute] = value;
        }

        /// <summary>
        /// Writes nothing when the whole vector equals the default, and otherwise only the
        /// components that differ. A reader that starts from the same default restores the omitted
        /// ones. Example: Position (0,5,0) against Vector3.Empty writes an element carrying only
        /// Y="5".
        /// </summary>
        internal void XmlWriteElement(XmlWriter w, string localName, Vector3 value, Vector3 defaultValue)
        {
            if (value != defaultValue)
            {
                w.WriteStartElement(localName);
                WriteValue(w, "X", value.X, defaultValue.X);
                WriteValue(w, "Y", value.Y, defaultValue.Y);
                WriteValue(w, "Z", value.Z, defaultValue.Z);
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// XmlConvert produces culture-invariant text, so numbers written under one locale parse
        /// back under any other.
        /// </summary>
        private void WriteValue(XmlWriter w, string valueName, float value, float defaultValue)
        {
            if (value != defaultValue)
                w.WriteAttributeString(valueName, XmlConvert.ToString(value));
        }

        private void WriteValue(XmlWriter w, string valueName, bool value, bool defaultValue)
        {
            if (value != defaultValue)
                w.WriteAttributeString(valueName, XmlConvert.ToString(value));
        }

        /// <summary>
        /// A missing attribute returns the given default; malformed text throws from XmlConvert.
        /// </summary>
        private float ReadSingle(XmlReader r, string valueName, float defaultValue)
        {
            string s = r.GetAttribute(valueName);
            if (s == null)
                return defaultValue;
            return XmlConvert.ToSingle(s);
        }

        private bool ReadBoolean(XmlReader r, string valueName, bool defaultValue)
        {
            string s = r.GetAttribute(valueName);
            if (s == null)
                return defaultValue;
            return XmlConvert.ToBoolean(s);
        }

        /// <summary>
        /// Components absent from the element keep the incoming value, so the caller must preset it
        /// to the default used at write time. A single Read steps past the element, because the
        /// writer emits these elements with attributes only and no content.
        /// </summary>
        internal void XmlReadElement(XmlReader r, string localName, ref Vector3 value)
        {
            if (r.IsStartElement(localName))
            {
                value.X = ReadSingle(r, "X", value.X);
                value.Y = ReadSingle(r, "Y", value.Y);
                value.Z = ReadSingle(r, "Z", value.Z);
                r.Read();
            }
        }

        /// <summary>
        /// Identity is the default here. When reading, a missing component is taken from Identity
        /// rather than from the incoming value.
        /// </summary>
        internal void XmlWriteElement(XmlWriter w, string localName, Quaternion value)
        {
            if (Quaternion.Identity != value)
            {
                w.WriteStartElement(localName);
                WriteValue(w, "X", value.X, Quaternion.Identity.X);
                WriteValue(w, "Y", value.Y, Quaternion.Identity.Y);
                WriteValue(w, "Z", value.Z, Quaternion.Identity.Z);
                WriteValue(w, "W", value.W, Quaternion.Identity.W);
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Each absent component comes from Identity; an element with only W="0.5" reads as
        /// (0,0,0,0.5).
        /// </summary>
        internal void XmlReadElement(XmlReader r, string localName, ref Quaternion value)
        {
            if (r.IsStartElement(localName))
            {
                value.X = ReadSingle(r, "X", Quaternion.Identity.X);
                value.Y = ReadSingle(r, "Y", Quaternion.Identity.Y);
                value.Z = ReadSingle(r, "Z", Quaternion.Identity.Z);
                value.W = ReadSingle(r, "W", Quaternion.Identity.W);
                r.Read();
            }
        }

        /// <summary>
        /// The default auto-rotation is axis (0,1,0), angle 0, speed 0 and not paused. The element
        /// is written only when some part differs, and then it carries only the attributes that
        /// differ.
        /// </summary>
        internal void XmlWriteAutoRotation(XmlWriter w, string localName, XSprite sprite)
        {
            if (sprite.AutoRotationAxis.X != 0f || sprite.AutoRotationAxis.Y != 1f ||
                sprite.AutoRotationAxis.Z != 0f || sprite.AutoRotationAngle != 0f ||
                sprite.AutoRotationSpeed != 0f || sprite.AutoRotationPaused)
            {
                w.WriteStartElement(localName);
                WriteValue(w, "AxisX", sprite.AutoRotationAxis.X, 0f);
                WriteValue(w, "AxisY", sprite.AutoRotationAxis.Y, 1f);
                WriteValue(w, "AxisZ", sprite.AutoRotationAxis.Z, 0f);
                WriteValue(w, "Angle", sprite.AutoRotationAngle, 0f);
                WriteValue(w, "Speed", sprite.AutoRotationSpeed, 0f);
                WriteValue(w, "Paused", sprite.AutoRotationPaused, false);
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Uses the same defaults as the writer, so an omitted attribute returns to its default.
        /// All attributes are read before r.Read moves the reader off the element, because they are
        /// only reachable while the reader sits on it.
        /// </summary>
        internal void XmlReadAutoRotation(XmlReader r, string localName, XSprite sprite)
        {
            if (r.IsStartElement(localName))
            {
                Vector3 axis;
                axis.X = ReadSingle(r, "AxisX", 0f);
                axis.Y = ReadSingle(r, "AxisY", 1f);
                axis.Z = ReadSingle(r, "AxisZ", 0f);
                float angle = ReadSingle(r, "Angle", 0f);
                float speed = ReadSingle(r, "Speed", 0f);
                bool paused = ReadBoolean(r, "Paused", false);
                r.Read();
                sprite.SetAutoRotation(axis, speed, angle);
                sprite.AutoRotationPaused = paused;
            }
        }

        /// <summary>
        /// The element is named after the sprite's runtime type. ReadSprite can recreate it only if
        /// it has a ModelId or the element is named after XSprite itself. A sprite whose Persistent
        /// attribute is false is skipped together with its subtree.
        /// </summary>
        protected void SaveSprite(XmlWriter w, XSprite sprite)
        {
            if (sprite == null)
                throw new ArgumentNullException("sprite");
            if (w == null)
                throw new ArgumentNullException("w");
            // Holding the sprite's lock keeps its attributes, transform and child list consistent
            // while the element is written.
            lock (sprite.SyncRoot)
            {
                object persistent = sprite.Attributes[PersistentAttribute];
                if (persistent != null && persistent is bool && !(bool)persistent)
                    return;
                w.WriteStartElement(sprite.GetType().FullName);
                // GetSpriteId assigns a fresh id when the sprite has none, so saving can add
                // entries to the id tables.
                w.WriteAttributeString("id", XmlConvert.ToString(GetSpriteId(sprite)));
                w.WriteAttributeString("Name", sprite.Name);
                object modelResource = GetSpriteModelResource(sprite);
                if (modelResource != null)
                    w.WriteAttributeString("ModelId", XmlConvert.ToString(GetSaveId(modelResource)));
                XmlWriteElement(w, "Position", sprite.Position, Vector3.Empty);
                XmlWriteElement(w, "Orientation", sprite.Orientation);
                XmlWriteElement(w, "Scale", sprite.Scale, XSpaceUtility.Scale1);
                XmlWriteElement(w, "PivotLocalPosition", sprite.PivotLocalPosition, Vector3.Empty);
                XmlWriteAutoRotation(w, "AutoRotation", sprite);
                // Children are nested under Subsprites only for sprites with no XModel resource
                // that are not animation mesh sprites; other sprites' children are not written.
                // This test must stay identical to the one in GenerateSaveIds, so that every
                // resource referenced here has a save id.
                if (!(modelResource is XModel) && !(sprite is XAnimationMeshSpriteBase) && sprite.Sprites.Count > 0)
                {
                    w.WriteStartElement("Subsprites");
                    lock (sprite.Sprites)
                    {
                        for (int i = 0, count = sprite.Sprites.Count; i < count; i++)
                            SaveSprite(w, sprite.Sprites[i]);
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Expects the reader to be on a sprite element's start tag. Each optional child element is
        /// consumed only when present, so the reads below must follow the order in which SaveSprite
        /// writes them.
        /// </summary>
        protected XSprite ReadSprite(XmlReader r)
        {
            if (r == null)
                throw new ArgumentNullException("r");
            string typeName = r.Name;
            string idString = r.GetAttribute("id");
            string name = r.GetAttribute("Name");
            XSprite sprite;
            string modelresource = r.GetAttribute("ModelId");
            
            // The model number is looked up in loadTable, which FromFile fills from the Models
            // section. An XModel builds its own sprite, and a file location is loaded as a mesh
            // and wrapped in a sprite.
            if (modelresource != null)
            {
                int modelId = XmlConvert.ToInt32(modelresource);
                object modelLocation = GetLoadLocation(modelId);
                if (modelLocation is XModel)
                    sprite = ((XModel)modelLocation).CreateSprite();
                else
                    sprite = XScene.CreateSprite(XScene.LoadMesh((IXResourceLocation)modelLocation));
            }
            else if (typeName == typeof(XSprite).FullName)
                sprite = CreateSprite();
            else
                throw new XmlException(); // Parser should throw the error
            sprite.Name = name;
            // Must be read before ReadStartElement moves off the element. An empty sprite element
            // has no end tag to consume later.
            bool isEmptyElement = r.IsEmptyElement;
            r.ReadStartElement();
            {
                // Each block starts from the same default SaveSprite compared against, so omitted
                // components and elements come back unchanged.
                Vector3 value = Vector3.Empty;
                XmlReadElement(r, "Position", ref value);
                sprite.Position = value;
            }
            {
                Quaternion value = Quaternion.Identity;
                XmlReadElement(r, "Orientation", ref value);
                sprite.Orientation = value;
            }
            {
                Vector3 value = XSpaceUtility.Scale1;
                XmlReadElement(r, "Scale", ref value);
                sprite.Scale = value;
            }
            {
                Vector3 value = Vector3.Empty;
                XmlReadElement(r, "PivotLocalPosition", ref value);
                sprite.PivotLocalPosition = value;
            }
            XmlReadAutoRotation(r, "AutoRotation", sprite);
            // A file id is registered as given. Without an id attribute a fresh id is generated,
            // which sets spriteIdGenerated, and any later SetSpriteId in the same load throws. The
            // parent's id is settled before its children are read.
            if (idString != null)
            {
                int id = XmlConvert.ToInt32(idString);
                SetSpriteId(sprite, id);
            }
            else
                GetSpriteId(sprite);
            // Children are read recursively until a node that is not a start element; each
            // ReadSprite call consumes its own end tag.
            if (r.IsStartElement("Subsprites"))
            {
                r.ReadStartElement("Subsprites");
                while (r.IsStartElement())
                    sprite.Add(ReadSprite(r));
                if (r.NodeType == XmlNodeType.EndElement)
                    r.ReadEndElement();
            }
            // Only a non-empty sprite element has an end tag left to consume.
            if (!isEmptyElement && r.NodeType == XmlNodeType.EndElement)
                r.ReadEndElement();
            return sprite;
        }

        /// <summary>
        /// Throws an XmlException naming the expected element, and includes the line and position
        /// when the reader can report them.
        /// </summary>
        private static void CheckStartElement(XmlReader r, string localName)
        {
            if (!r.IsStartElement(localName))
            {
                if (r is IXmlLineInfo)
                    throw new XmlException(localName, null, ((IXmlLineInfo)r).LineNumber, ((IXmlLineInfo)r).LinePosition);
                throw new XmlException(localName);
            }
        }

        /// <summary>
        /// Reads the file as UTF-8.
        /// </summary>
        public static XScene FromFile(string fileName, params IXSceneExtensionReader[] readers)
        {
            return FromFile(fileName, Encoding.UTF8, readers);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XScene FromFile(string fileName, Encoding encoding, params IXSceneExtensionReader[] readers)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            // The full path makes dir absolute. dir is the base for resolving ResourceLocation
            // paths, which Save wrote relative to the file's folder.
            fileName = Path.GetFullPath(fileName);
            string dir = Path.GetDirectoryName(fileName);
            string name = Path.GetFileName(fileName);
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return FromFile(stream, dir, name, encoding, readers);
        }

        /// <summary>
        /// Expected layout: a root element named after XScene's full type name with an optional
        /// Version, then Models, then Sprites, then an optional Extensions. Models and Sprites are
        /// required, in that order.
        /// </summary>
        private static XScene FromFile(Stream stream, string dir, string fileName, Encoding encoding, params IXSceneExtensionReader[] readers)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            // A fresh scene with a plain root sprite; loaded top-level sprites are added under
            // that root.
            XScene scene = new XScene();
            StreamReader textReader = null;
            if (encoding != null)
                textReader = new StreamReader(stream, encoding);
            else
                textReader = new StreamReader(stream);
            XmlTextReader r = new XmlTextReader(textReader);
            // With no resolver, external DTDs and entities are not fetched.
            r.XmlResolver = null;
            // Indentation whitespace is dropped so that the IsStartElement and NodeType checks
            // below see only elements and end tags.
            r.WhitespaceHandling = WhitespaceHandling.None;
            // The model-number table exists only for this load and is emptied in the finally
            // block.
            scene.loadTable = new Hashtable();
            // Resets spriteIdGenerated so that ids stored in the file can be registered.
            scene.ClearSpriteIdTable();
            try
            {
                r.MoveToContent();
                string versionstr = r.GetAttribute("Version");
                if (versionstr != null)
                    scene.version = new Version(versionstr);
                else
                    scene.version = CurrentVersion;
                // After this the reader is on Models, so the IsEmptyElement test below concerns
                // Models, and an empty Models element is consumed by the else branch.
                r.ReadStartElement(scene.GetType().FullName);
                if (!r.IsEmptyElement)
                {
                    r.ReadStartElement("Models");
                    while (r.IsStartElement())
                    {
                        CheckStartElement(r, "Model");
                        // ModelId is required; if it is missing, the conversion throws.
                        int id = XmlConvert.ToInt32(r.GetAttribute("ModelId"));
                        // ModelLocation has the form "TypeName,Name"; only the text after the
                        // first comma is used, as the model name.
                        string loc = r.GetAttribute("ModelLocation");
                        if (loc != null)
                        {
                            int commaPos = loc.IndexOf(',');
                            if (commaPos < 0)
                                throw new XmlException();
                            string name = loc.Substring(commaPos + 1);
                            XModel model = XModel.Get(name, true);
                            // A model that cannot be found comes back as XEmptyModel. An error
                            // dialog is shown, but loading continues and the id still maps to that
                            // model.
                            if (model is XEmptyModel)
                                new XRtlExceptionDialog().ShowDialog(new XModelNotFoundException(name,
                                    new XmlException(string.Format(CultureInfo.CurrentUICulture,
                                    AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScene.LoadFailed"), fileName), null, r.LineNumber, r.LinePosition)), false);
                            scene.SetLoadLocation(id, model);
                        } else
                        {
                            // ResourceLocation has the form "TypeName,RelativePath", and only
                            // XFileResourceLocation is accepted. For example, path "meshes\tree.x"
                            // in a file under folder D resolves to D\meshes\tree.x.
                            loc = r.GetAttribute("ResourceLocation");
                            if (loc != null)
                            {
                                int commaPos = loc.IndexOf(',');
                                if (commaPos < 0)
                                    throw new XmlException();
                                string type = loc.Substring(0, commaPos);
                                string name = loc.Substring(commaPos + 1);
                                if (type == typeof(XFileResourceLocation).FullName)
                                {
                                    scene.SetLoadLocation(id,
                                        new XFileResourceLocation(Path.Combine(dir,
                                        name)));
                                }
                                else
                                {
                                    throw new XmlException(type, null, r.LineNumber, r.LinePosition);
                                }
                            }
                            else
                            {
                                throw new XmlException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScene.LoadUnknownModel"), null, r.LineNumber, r.LinePosition);
                            }
                        }
                        // Model elements have no content, so one Read moves to the next Model or
                        // to the Models end tag.
                        r.Read();
                    }
                    r.ReadEndElement();
                }
                else
                    r.ReadStartElement("Models");
                // Sprites gets the same empty-element handling as Models.
                if (!r.IsEmptyElement)
                {
                    r.ReadStartElement("Sprites");
                    while (r.IsStartElement())
                        scene.rootSprite.Add(scene.ReadSprite(r));
                    if (r.NodeType == XmlNodeType.EndElement)
                        r.ReadEndElement();
                } else
                    r.ReadStartElement("Sprites");
                if (r.IsStartElement("Extensions"))
                {
                    r.ReadStartElement("Extensions");
                    // Each extension element goes to the first reader whose ReadExtension returns
                    // true, and that reader must advance past the element. An unclaimed element is
                    // kept as raw XML by ReadOuterXml, which also advances the reader, and Save
                    // later writes it back verbatim.
                    while (r.IsStartElement() && readers != null)
                    {
                        bool readerFound = false;
                        for (int i = 0, j = readers.Length; i < j && !readerFound; i++)
                        {
                            if (readers[i] != null && readers[i].ReadExtension(r.Name, scene, r))
                                readerFound = true;
                        }
                        if (!readerFound)
                            scene.extensions.Add(r.ReadOuterXml());
                    }
                    if (r.NodeType == XmlNodeType.EndElement)
                        r.ReadEndElement();
                }
                // Consumes the root element's end tag.
                r.ReadEndElement();
            }
            finally
            {
                // The readers are closed even when loading fails. The load table is dropped
                // because model numbers mean something only within one file.
                r.Close();
                textReader.Close();
                scene.loadTable.Clear();
                scene.loadTable = null;
            }
            return scene;
        }

        /// <summary>
        /// Yields null for an id with no Models entry.
        /// </summary>
        private object GetLoadLocation(int id)
        {
            return loadTable[id];
        }

        private void SetLoadLocation(int id, object value)
        {
            loadTable[id] = value;
        }

        /// <summary>
        /// Requires GenerateSaveIds to have numbered the value first; the unboxing cast fails
        /// otherwise.
        /// </summary>
        private int GetSaveId(object value)
        {
            return (int)saveTable[value];
        }

        private bool HasSaveId(object value)
        {
            return saveTable.ContainsKey(value);
        }

        private void SetSaveId(object value, int id)
        {
            saveTable[value] = id;
        }

        /// <summary>
        /// Returns the XModel for a sprite made from a model, null for an exact XSprite, and the
        /// mesh's file resource location for mesh sprites. Any other sprite type, a mesh with no
        /// resource, or a non-file resource throws NotImplementedException, which aborts the save.
        /// </summary>
        private object GetSpriteModelResource(XSprite sprite)
        {
            if (XModel.IsSpriteFromModel(sprite))
                return XModel.GetSpriteModel(sprite);
            // An exact type match; subclasses of XSprite fall through to the mesh checks.
            if (sprite.GetType() == typeof(XSprite))
                return null;
            // Try to dig resource from mesh
            IXFromResource mesh;
            if (sprite is XAnimationMeshSprite)
                mesh = ((XAnimationMeshSprite)sprite).Mesh;
            else if (sprite is XMeshSprite)
                mesh = ((XMeshSprite)sprite).Mesh;
            else
                throw new NotImplementedException(string.Format(CultureInfo.CurrentUICulture,
                    AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScene.SpriteNotImplemented"), sprite.GetType().FullName));
            IXResourceLocation res;
            if (mesh == null || (res = mesh.Resource) == null)
                throw new NotImplementedException(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScene.MeshNotImplemented"));
            if (res.GetType() != typeof(XFileResourceLocation))
                throw new NotImplementedException(string.Format(CultureInfo.CurrentUICulture,
                    AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScene.ResourceNotImplemented"), res.GetType()));
            return res;
        }

        /// <summary>
        /// Walks the same sprites SaveSprite will write, with the same skips, and numbers each new
        /// resource in depth-first first-seen order. Example: two sprites sharing one mesh, plus
        /// one model sprite, give ids 1 and 2.
        /// </summary>
        private void GenerateSaveIds(XSprite sprite)
        {
            lock (sprite.SyncRoot)
            {
                object persistent = sprite.Attributes[PersistentAttribute];
                if (persistent != null && persistent is bool && !(bool)persistent)
                    return;
                object modelResource = GetSpriteModelResource(sprite);
                if (modelResource != null && !HasSaveId(modelResource))
                    SetSaveId(modelResource, ++saveId);
                if (!(modelResource is XModel) && !(sprite is XAnimationMeshSpriteBase) && sprite.Sprites.Count > 0)
                {
                    lock (sprite.Sprites)
                    {
                        for (int i = 0, count = sprite.Sprites.Count; i < count; i++)
                            GenerateSaveIds(sprite.Sprites[i]);
                    }
                }
            }
        }

        private void GenerateSaveIds()
        {
            // Restarting the counter makes the first resource in every save get id 1.
            saveId = 0;
            lock (rootSprite.SyncRoot)
            {
                lock (rootSprite.Sprites)
                {
                    for (int i = 0, count = rootSprite.Sprites.Count; i < count; i++)
                        GenerateSaveIds(rootSprite.Sprites[i]);
                }
            }
        }

        /// <summary>
        /// Clears both directions together and resets the maximum to 1, so the first generated id
        /// after a clear is 2.
        /// </summary>
        private void ClearSpriteIdTable()
        {
            lock (spriteIdTable.SyncRoot)
            {
                spriteIdTable.Clear();
                idSpriteTable.Clear();
                spriteIdGenerated = false;
                spriteIdMax = 1;
            }
        }

        /// <summary>
        /// Returns the existing id, or generates spriteIdMax + 1 and records it both ways. Example:
        /// after file ids 5 and 9 have been registered, the next generated id is 10.
        /// </summary>
        public int GetSpriteId(XSprite sprite)
        {
            object id;
            lock (spriteIdTable.SyncRoot)
            {
                id = spriteIdTable[sprite];
                if (id == null)
                {
                    int val = ++spriteIdMax;
                    spriteIdGenerated = true;
                    spriteIdTable[sprite] = val;
                    idSpriteTable[val] = sprite;
                    return val;
                }
                else
                    return (int)id;
            }
        }

        /// <summary>
        /// Yields null when no sprite has the id.
        /// </summary>
        public XSprite GetSpriteFromId(int id)
        {
            XSprite sprite;
            lock (spriteIdTable.SyncRoot)
            {
                sprite = (XSprite)idSpriteTable[id];
            }
            return sprite;
        }

        /// <summary>
        /// Raises spriteIdMax so that later generated ids do not collide with file ids. A repeated
        /// id replaces the sprite in idSpriteTable, but the earlier sprite keeps its entry in
        /// spriteIdTable.
        /// </summary>
        private void SetSpriteId(XSprite sprite, int id)
        {
            lock (spriteIdTable.SyncRoot)
            {
                if (spriteIdGenerated)
                    throw new InvalidOperationException();
                spriteIdTable[sprite] = id;
                idSpriteTable[id] = sprite;
                if (id > spriteIdMax)
                    spriteIdMax = id;
            }
        }

        /// <summary>
        /// Writes UTF-8.
        /// </summary>
        public void Save(string fileName, params IXSceneExtensionWriter[] writers)
        {
            Save(fileName, Encoding.UTF8, writers);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Save(string fileName, Encoding encoding, params IXSceneExtensionWriter[] writers)
        {
            // An empty name is rejected the same way as null.
            if (fileName == null || fileName.Length == 0)
                throw new ArgumentNullException("fileName");
            string dir;
            Stream s;
            lock (SyncRoot)
            {
                // A name with no directory separator is placed under ProjectFolder, or under
                // AppFolder when no project folder is set. The target directory is created if it
                // is missing.
                if (!fileName.Contains(Path.DirectorySeparatorChar.ToString()))
                {
                    if (XFileResourceLocator.ProjectFolder != null)
                        fileName = Path.Combine(XFileResourceLocator.ProjectFolder, fileName);
                    else
                        fileName = Path.Combine(XFileResourceLocator.AppFolder, fileName);
                }
                fileName = Path.GetFullPath(fileName);
                dir = Path.GetDirectoryName(fileName);
                if (dir != null && dir.Length > 0)
                    Directory.CreateDirectory(dir);
                try
                {
                    // The using block closes the stream before the catch block tries to delete the
                    // partial file.
                    using (s = File.Create(fileName))
                        Save(s, dir, encoding, writers);
                }
                catch (XThreadAbortException)
                {
                    throw;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (ThreadInterruptedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // The failure is logged, the partial file is deleted, and the original
                    // exception is rethrown. A failure to delete is only logged, so it does not
                    // replace the original error.
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (XThreadAbortException)
                    {
                        throw;
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (ThreadInterruptedException)
                    {
                        throw;
                    }
                    catch (Exception ex2)
                    {
                        ErrorReportingLogger.ReportNonfatalException(ex2);
                    }
                    throw;
                }
            }
        }

        public void Save(Stream stream, params IXSceneExtensionWriter[] writers)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            // Passes an empty base directory for the relative model paths.
            Save(stream, string.Empty, Encoding.UTF8, writers);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Save(Stream stream, Encoding encoding, params IXSceneExtensionWriter[] writers)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            Save(stream, string.Empty, encoding, writers);
        }

        public void Save(Stream stream, string dir, params IXSceneExtensionWriter[] writers)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            Save(stream, dir, Encoding.UTF8, writers);
        }

        /// <summary>
        /// The main writer. The Version attribute, Models, Sprites and the optional Extensions are
        /// written in the order FromFile expects.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void Save(Stream stream, string dir, Encoding encoding, params IXSceneExtensionWriter[] writers)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            lock (SyncRoot)
            {
                if (encoding == null)
                    encoding = Encoding.UTF8;
                XmlTextWriter w = new XmlTextWriter(stream, encoding);
                // The save table exists only for this call and is emptied in the finally block.
                saveTable = new Hashtable();
                try
                {
                    // Must run before Models is written, because Models is written from saveTable
                    // and the sprite elements refer to its ids.
                    GenerateSaveIds();
                    w.Formatting = Formatting.Indented;
                    w.Indentation = 2;
                    w.WriteStartDocument();
                    w.WriteStartElement(this.GetType().FullName);
                    w.WriteAttributeString("Version", version.ToString());
                    {
                        w.WriteStartElement("Models");
                        // Hashtable enumeration is not in id order, so Model entries can appear in
                        // any order; FromFile maps them by id, so the order does not matter.
                        foreach (DictionaryEntry p in saveTable)
                        {
                            w.WriteStartElement("Model");
                            w.WriteAttributeString("ModelId", XmlConvert.ToString((int)p.Value));
                            object loc = p.Key;
                            if (loc is XModel)
                            {
                                w.WriteAttributeString("ModelLocation",
                                    string.Format(CultureInfo.InvariantCulture,
                                    "{0},{1}", loc.GetType().FullName, ((XModel)loc).Name));
                            }
                            else if (loc is XFileResourceLocation)
                            {
                                XFileResourceLocation fl = (XFileResourceLocation)loc;
                                w.WriteAttributeString("ResourceLocation",
                                    string.Format(CultureInfo.InvariantCulture,
                                    "{0},{1}", fl.GetType().FullName, XFilePathUtility.GetRelativePath(fl.FullName, dir)));
                            }
                            w.WriteEndElement();
                        }
                        w.WriteEndElement();
                    }
                    w.WriteStartElement("Sprites");
                    lock (rootSprite.SyncRoot)
                    {
                        lock (rootSprite.Sprites)
                        {
                            for (int i = 0, count = rootSprite.Sprites.Count; i < count; i++)
                                SaveSprite(w, rootSprite.Sprites[i]);
                        }
                    }
                    w.WriteEndElement();
                    // The Extensions element is written only when a writer or a retained extension
                    // exists. Writers output first, then the retained raw XML.
                    if ((extensions != null && extensions.Count > 0) || (writers != null && writers.Length > 0))
                    {
                        w.WriteStartElement("Extensions");
                        if (writers != null)
                        {
                            for (int i = 0, j = writers.Length; i < j; i++)
                                writers[i].WriteExtensions(this, w);
                        }
                        if (extensions != null)
                        {
                            for (int i = 0, j = extensions.Count; i < j; i++)
                                w.WriteRaw((string)extensions[i]);
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndDocument();
                }
                finally
                {
                    // Closing an XmlTextWriter also closes the stream it wraps, including a stream
                    // the caller passed in.
                    w.Close();
                    saveTable.Clear();
                    saveTable = null;
                }
            }
        }

        /// <summary>
        /// Drops the root sprite reference only on an explicit dispose; the finally block makes
        /// sure base disposal always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!this.IsDisposed)
                {
                    if (disposing)
                        rootSprite = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Deep-copies the root sprite tree. The extension list, version and id tables are copied
        /// as new objects with the same entries. Load and save state is reset, so the clone starts
        /// with no load or save in progress.
        /// </summary>
        public XScene Clone()
        {
            lock (SyncRoot)
            {
                XScene s = (XScene)MemberwiseClone();
                s.rootSprite = s.rootSprite.Clone();
                s.extensions = (ArrayList)s.extensions.Clone();
                s.version = (Version)s.version.Clone();
                s.idSpriteTable = (Hashtable)s.idSpriteTable.Clone();
                s.spriteIdTable = (Hashtable)s.spriteIdTable.Clone();
                s.loadTable = null;
                s.saveTable = null;
                s.saveId = 0;
                return s;
            }
        }


        private XSprite rootSprite;

        // The version should be something like 1.0, 1.1 or 2.0
        private Version version;

        /// <summary>
        /// The current format version.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(1, 1);


        /// <summary>
        /// Raw XML strings of unclaimed extension elements, kept from loading and re-emitted by
        /// Save.
        /// </summary>
        private ArrayList extensions = new ArrayList();

        /// <summary>
        /// Maps sprite to id; idSpriteTable holds the reverse mapping. Both are guarded by this
        /// table's SyncRoot.
        /// </summary>
        private Hashtable spriteIdTable = new Hashtable(16);
        private Hashtable idSpriteTable = new Hashtable(16);

        /// <summary>
        /// The highest id registered or generated so far; new ids are one above it.
        /// </summary>
        private int spriteIdMax = 1;

        // Used when loading scenes
        private Hashtable loadTable;

        // Used when saving
        private Hashtable saveTable;
        /// <summary>
        /// The last resource number handed out during the current save.
        /// </summary>
        private int saveId;

        /// <summary>
        /// The attribute key checked by SaveSprite and GenerateSaveIds and set by SetPersistent.
        /// </summary>
        public static readonly string PersistentAttribute = typeof(XScene).Name + ".Persistent";

        public XScene(XSprite rootSprite)
        {
            // Every new scene starts at the current format version until a load replaces it.
            version = (Version)CurrentVersion.Clone();
            this.rootSprite = rootSprite;
        }

        /// <summary>
        /// Creates an empty scene with a plain root sprite.
        /// </summary>
        public XScene() : this(new XSprite())
        {
        }
    }
}
