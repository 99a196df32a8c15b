using System;
using System.Collections;
using System.IO;
using System.Xml;
using Microsoft.DirectX;

using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// Collection of `MELMEREN.XSpace.XModelConfig`s for a specific `MELMEREN.XSpace.XModel`,
    /// loaded from and saved to an XML file with the extension
    /// `MELMEREN.XSpace.XModelConfigs.FileNameExtension`.
    /// </summary>
    public class XModelConfigs : ICollection
    {
        #region Constants

        /// <summary>
        /// Gets the name of the default configuration, which cannot be set
        /// through the indexer of this collection.
        /// </summary>
        public const string DefaultConfigName = "MELMEREN.Default";
        /// <summary>
        /// Gets the file-name extension of the `MELMEREN.XSpace.XModelConfigs` file.
        /// </summary>
        public const string FileNameExtension = ".sgpmcfg";
        /// <summary>
        /// This name marks the current file format. Files without it are read through the older
        /// list layout.
        /// </summary>
        internal const string cfgFileXmlTag = "ModelConfigurationFile";

        #endregion

        #region Fields

        private XModel model;
        /// <summary>
        /// A null value means "not loaded yet". Every reader goes through EnsureLoaded before using
        /// it.
        /// </summary>
        internal Hashtable configs;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the `MELMEREN.XSpace.XModelConfigs` class,
        /// the collection of `MELMEREN.XSpace.XModelConfig`s for a specific
        /// `MELMEREN.XSpace.XModel`.
        /// </summary>
        /// <param name="model">The `MELMEREN.XSpace.XModel` for the collection of
        /// `MELMEREN.XSpace.XModelConfig`s.</param>
        protected internal XModelConfigs(XModel model) { this.model = model; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the `MELMEREN.XSpace.XModelConfig`s from the specified `System.IO.File`.
        /// If the file does not exist, the collection is left empty.
        /// </summary>
        /// <param name="fileName">The path of the `System.IO.File` from which to
        /// load the `MELMEREN.XSpace.XModelConfig`s.</param>
        /// <exception cref="System.ArgumentNullException">
        /// fileName is Nothing or empty.
        /// </exception>
        public void Load(string fileName)
        {
            if ((fileName == null) || (fileName.Length == 0))
                throw new ArgumentNullException("fileName");

            lock (this.SyncRoot)
            {
                // The content is reset before the existence check. A missing file therefore leaves
                // an empty but non-null table, and EnsureLoaded will not try to load again.
                this.CreateEmptyContent();
                if (File.Exists(fileName))
                {
                    using (Stream stream = File.OpenRead(fileName))
                    {
                        XmlTextReader reader = new XmlTextReader(stream);

                        reader.WhitespaceHandling = WhitespaceHandling.None;
                        // With no resolver, external DTDs and entities are never fetched while the
                        // file is read.
                        reader.XmlResolver = null;
                        // IsStartElement first moves past the XML declaration, comments and
                        // whitespace, then tests the root name. So a file with a declaration is
                        // still recognised as wrapped.
                        if (reader.IsStartElement(XModelConfigs.cfgFileXmlTag))
                        {
                            // This steps past the wrapper's start tag. LoadContent then starts on
                            // the inner ArrayOfXModelConfig element, as in the unwrapped path.
                            reader.Read();
                            this.LoadContent(reader);
                        }
                        else
                        {
                            // The wrapping element is missing, so this is an older file whose root
                            // is the list itself. The first reader has already consumed and
                            // buffered part of the stream, so the stream is rewound and read again
                            // with a fresh reader set up the same way.
                            stream.Seek(0, SeekOrigin.Begin);
                            reader = new XmlTextReader(stream);
                            reader.WhitespaceHandling = WhitespaceHandling.None;
                            reader.XmlResolver = null;
                            reader.MoveToContent();
                            this.LoadContentInternal(reader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the empty content of this collection.
        /// </summary>
        protected virtual void CreateEmptyContent()
        {
            // Virtual, so a subclass can supply its own table. A non-null table is what
            // EnsureLoaded treats as loaded.
            this.configs = new Hashtable();
        }

        private void LoadContentInternal(XmlReader reader)
        {
            System.Collections.Generic.List<XModelConfig> loaded
                = new System.Collections.Generic.List<XModelConfig>();

            // A root with any other name is ignored without error, and the collection stays empty.
            if (reader.LocalName == "ArrayOfXModelConfig")
            {
                reader.ReadStartElement();

                while (reader.LocalName == "XModelConfig")
                {
                    reader.ReadStartElement();
                    XModelConfig config = new XModelConfig();
                    // Skips any non-element nodes so the switch starts on the first child element.
                    while(reader.NodeType != XmlNodeType.Element)
                        reader.Read();

                    // Child elements may appear in any order. The loop stops at the config's end
                    // tag, so the save order need not match this switch.
                    while (reader.LocalName != "XModelConfig" && reader.NodeType != XmlNodeType.EndElement)
                    {
                        switch (reader.LocalName)
                        {
                            case "Name":
                                reader.ReadStartElement("Name");
                                config.Name = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "PositionUnit":
                            // Both element spellings are accepted for the position unit.
                            case "PositonUnit":
                                reader.ReadStartElement();
                                config.PositionUnit = (XModelConfig.VectorUnit)Enum.Parse(typeof(XModelConfig.VectorUnit), reader.ReadString());
                                reader.ReadEndElement();
                                break;
                            case "Position":
                                reader.ReadStartElement("Position");

                                reader.ReadStartElement("X");
                                float x, y, z;
                                
                                // XmlConvert uses the invariant format, so values written by
                                // _WriteVector3 read back the same whatever the current culture.
                                x = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                reader.ReadStartElement("Y");
                                y = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                reader.ReadStartElement("Z");
                                z = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                config.Position = new Vector3(x, y, z);

                                reader.ReadEndElement();
                                break;
                    
                            case "ScaleUnit":
                                reader.ReadStartElement("ScaleUnit");
                                config.ScaleUnit = (XModelConfig.VectorUnit)Enum.Parse(typeof(XModelConfig.VectorUnit), reader.ReadString());
                                reader.ReadEndElement();
                                break;
                            case "Scale":
                                reader.ReadStartElement("Scale");

                                reader.ReadStartElement("X");
                                
                                x = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                reader.ReadStartElement("Y");
                                y = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                reader.ReadStartElement("Z");
                                z = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                config.Scale = new Vector3(x, y, z);

                                reader.ReadEndElement();
                                break;

                            case "RotationUnit":
                                reader.ReadStartElement("RotationUnit");
                                config.RotationUnit = (XModelConfig.AngleUnit)Enum.Parse(typeof(XModelConfig.AngleUnit), reader.ReadString());
                                reader.ReadEndElement();
                                break;
                            case "Rotation":
                                reader.ReadStartElement("Rotation");

                                reader.ReadStartElement("X");
                                
                                x = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                reader.ReadStartElement("Y");
                                y = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                reader.ReadStartElement("Z");
                                z = XmlConvert.ToSingle(reader.ReadString());
                                reader.ReadEndElement();

                                config.Rotation = new Vector3(x, y, z);

                                reader.ReadEndElement();
                                break;

                            case "AlignPoint":
                                {
                                    reader.ReadStartElement("AlignPoint");
                                    // Flags enums format as comma-separated names, and this split
                                    // yields empty pieces. For example, "Top, Left" splits into
                                    // "Top", "" and "Left". The empty piece is skipped, and the
                                    // named flags are OR-ed into AlignPoint.
                                    string[] alignPoints = reader.ReadString().Split(new char[] { ' ', ',' });
                                    foreach (string point in alignPoints)
                                    {
                                        if(point.Trim().Length != 0)
                                            config.AlignPoint |= (XRelativePoint)Enum.Parse(typeof(XRelativePoint), point);
                                    }
                                    reader.ReadEndElement();
                                }
                                break;
                            default:
                                // Any element not named in this switch aborts the whole load.
                                // Configs are only added to the table after parsing finishes, so a
                                // failed load leaves the table empty rather than half-filled.
                                throw new XmlException(reader.LocalName + " was not expected.");
                        }
                        // Moves past text or other nodes left after a child, so the next test sees
                        // either an element or the closing XModelConfig tag.
                        while (reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement)
                            reader.Read();
                    }
                    reader.ReadEndElement();
                    loaded.Add(config);
                }
                reader.ReadEndElement();
            }

            int i = 0, length = loaded.Count;

            // Hashtable.Add throws when two configs share a name. It also throws when a config has
            // no Name element, because its key is then null. Either case makes the whole load
            // fail.
            for (; i < length; i++) this.configs.Add(loaded[i].Name, loaded[i]);
        }

        /// <summary>
        /// Loads the content of this collection from the specified `XmlReader`.
        /// </summary>
        /// <param name="reader">The `XmlReader` from which to load the content
        /// of this collection.</param>
        protected virtual void LoadContent(XmlReader reader)
        {
            this.LoadContentInternal(reader);
        }

        /// <summary>
        /// Saves the content of this collection to the specified `XmlWriter`.
        /// </summary>
        /// <param name="writer">The `XmlWriter` to which to save the content
        /// of this collection.</param>
        protected virtual void SaveContent(XmlWriter writer)
        {
            writer.WriteStartElement("ArrayOfXModelConfig");
            // Hashtable order is unspecified, so configs may appear in any order in the file.
            foreach (XModelConfig config in this.configs.Values)
            {
                writer.WriteStartElement("XModelConfig");
                // A null name is written as an empty element, which reads back as an empty-string
                // key.
                writer.WriteElementString("Name", (config.Name == null) ? string.Empty : config.Name);
                // Units are written before their vectors, but the reader does not depend on this
                // order.
                writer.WriteElementString("ScaleUnit", config.ScaleUnit.ToString());
                writer.WriteStartElement("Scale");
                this._WriteVector3(writer, config.Scale);
                writer.WriteEndElement();
                writer.WriteElementString("RotationUnit", config.RotationUnit.ToString());
                writer.WriteStartElement("Rotation");
                this._WriteVector3(writer, config.Rotation);
                writer.WriteEndElement();
                writer.WriteElementString("PositionUnit", config.PositionUnit.ToString());
                writer.WriteStartElement("Position");
                this._WriteVector3(writer, config.Position);
                writer.WriteEndElement();
                // The flags are written in the same comma-separated form that the AlignPoint
                // parser splits.
                writer.WriteElementString("AlignPoint", config.AlignPoint.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void _WriteVector3(XmlWriter writer, Vector3 vector)
        {
            writer.WriteElementString("X", XmlConvert.ToString(vector.X));
            writer.WriteElementString("Y", XmlConvert.ToString(vector.Y));
            writer.WriteElementString("Z", XmlConvert.ToString(vector.Z));
        }

        /// <summary>
        /// Loads the `MELMEREN.XSpace.XModelConfig`s from the `System.IO.File` associated
        /// with the `MELMEREN.XSpace.XModel` of this collection.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// No `MELMEREN.XSpace.XModel` is associated with this collection.
        /// </exception>
        public void Load()
        {
            lock (this.SyncRoot)
            {
                if (this.model == null)
                    throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(
                        System.Globalization.CultureInfo.CurrentUICulture, "XModelConfigs.NoModel"));

                // This calls the public Load while holding the lock. Monitor locks are re-entrant
                // on the same thread, so the nested lock does not block.
                this.Load(this.model.GetModelFileLocation(XModelConfigs.FileNameExtension).FullName);
            }
        }

        /// <summary>
        /// Ensures that the `MELMEREN.XSpace.XModelConfig`s of this collection have been
        /// loaded.
        /// </summary>
        public void EnsureLoaded()
        {
            lock (this.SyncRoot)
            {
                // Content loads lazily on first access. It loads again after Invalidate sets the
                // table back to null.
                if (this.configs == null)
                {
                    // With no model there is no file to read, so the collection simply starts
                    // empty.
                    if (this.model == null)
                        this.CreateEmptyContent();
                    else
                        this.Load();
                }
            }
        }

        /// <summary>
        /// Invalidates the content of this collection.
        /// 
        /// The content of this collection will be reloaded the next time it is
        /// needed.
        /// </summary>
        public virtual void Invalidate()
        {
            lock (this.SyncRoot)
            {
                this.configs = null;
            }
        }

        /// <summary>
        /// Saves the `MELMEREN.XSpace.XModelConfig`s to the specified `System.IO.File`.
        /// </summary>
        /// <param name="fileName">The path of the `System.IO.File` to which to save
        /// the `MELMEREN.XSpace.XModelConfig`s.</param>
        /// <exception cref="System.ArgumentNullException">
        /// fileName is Nothing or empty.
        /// </exception>
        public void Save(string fileName)
        {
            if ((fileName == null) || (fileName.Length == 0))
                throw new ArgumentNullException("fileName");

            lock (this.SyncRoot)
            {
                // The config extension is added only when the path has none. A path with any other
                // extension is kept as given.
                if (!Path.HasExtension(fileName))
                    fileName = Path.ChangeExtension(fileName, XModelConfigs.FileNameExtension);
                // This makes sure configs is non-null before SaveContent enumerates it. Saving an
                // unloaded collection first loads the existing file, so its entries are written
                // back.
                this.EnsureLoaded();

                XmlTextWriter writer;

                // The writer opens the file before the try block. If opening fails, there is
                // nothing to close.
                writer = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;
                try
                {
                    writer.WriteStartDocument();
                    // Writing the wrapper marks the file as the current format, so Load takes the
                    // LoadContent path on reading it back.
                    writer.WriteStartElement(XModelConfigs.cfgFileXmlTag);
                    this.SaveContent(writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                finally
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Saves the `MELMEREN.XSpace.XModelConfig`s to the `System.IO.File` associated
        /// with the `MELMEREN.XSpace.XModel` of this collection.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// No `MELMEREN.XSpace.XModel` is associated with this collection.
        /// </exception>
        public void Save()
        {
            lock (this.SyncRoot)
            {
                if (this.model == null)
                    throw new InvalidOperationException(RENSANIA.AssemblyResources.GetString(
                        System.Globalization.CultureInfo.CurrentUICulture, "XModelConfigs.NoModel"));

                this.Save(this.model.GetModelFileLocation(XModelConfigs.FileNameExtension).FullName);
            }
        }

        /// <summary>
        /// Copies the `MELMEREN.XSpace.XModelConfig`s of this `MELMEREN.XSpace.XModelConfigs`
        /// collection to a new array.
        /// </summary>
        /// <returns>A one-dimensional array of type `MELMEREN.XSpace.XModelConfig`
        /// containing copies of the `MELMEREN.XSpace.XModelConfig`s contained in the
        /// `MELMEREN.XSpace.XModelConfigs` collection.</returns>
        public XModelConfig[] ToArray()
        {
            XModelConfig[] array;
            
            // Runs under the lock, so the copy is taken from a single state of the table.
            lock (this.SyncRoot)
            {
                array = (XModelConfig[])XCollectionUtility.ToArray(this, typeof(XModelConfig));
            }
            return array;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the `MELMEREN.XSpace.XModel` for which this collection of
        /// `MELMEREN.XSpace.XModelConfig`s exists.
        /// </summary>
        public XModel Model
        {
            get { return this.model; }
        }

        /// <summary>
        /// Gets and sets the `MELMEREN.XSpace.XModelConfig` with a specific name.
        /// </summary>
        /// <param name="name">The name of the `MELMEREN.XSpace.XModelConfig` to
        /// get or set.</param>
        /// <exception cref="System.ArgumentNullException">
        /// name is Nothing.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// You're trying to set an `MELMEREN.XSpace.XModelConfig` whose name is
        /// `MELMEREN.XSpace.XModelConfigs.DefaultConfigName`.
        /// </exception>
        public XModelConfig this[string name]
        {
            get
            {
                lock (this.SyncRoot)
                {
                    this.EnsureLoaded();

                    object oConfig = this.configs[name];

                    if (oConfig != null)
                        return (XModelConfig)oConfig;
                    else
                    {
                        // A missing name returns XModelConfig.Empty rather than null. Only the
                        // default name is put on that result, so the default config can be read
                        // even though it is never stored by the setter.
                        XModelConfig config = XModelConfig.Empty;

                        if (name == XModelConfigs.DefaultConfigName) config.Name = name;

                        return config;
                    }
                }
            }
            set
            {
                if (name == null) throw new ArgumentNullException("name");

                // The name passed to the indexer overrides any name already on the value. The
                // check below uses this assigned name.
                value.Name = name;
                // The default name is rejected before the lock is taken, so the table is never
                // touched for it.
                if (value.Name == XModelConfigs.DefaultConfigName)
                    throw new ArgumentException(RENSANIA.AssemblyResources.GetString(
                        System.Globalization.CultureInfo.CurrentUICulture, "XModelConfigs.DefaultValueName"), "name");
                lock (this.SyncRoot)
                {
                    this.EnsureLoaded();

                    // Replaces an existing entry or adds a new one, so setting a name twice never
                    // throws.
                    if (this.configs.ContainsKey(value.Name))
                        this.configs[value.Name] = value;
                    else this.configs.Add(value.Name, value);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this collection is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            // Every member that touches the table locks SyncRoot, which is why this reports true.
            get { return true; }
        }

        /// <summary>
        /// Gets the number of `MELMEREN.XSpace.XModelConfig`s in this `MELMEREN.XSpace.XModelConfigs` collection.
        /// </summary>
        public int Count
        {
            get
            {
                lock (this.SyncRoot)
                {
                    // Count forces loading, so it reflects the file's contents rather than zero
                    // before the first access.
                    this.EnsureLoaded();

                    return this.configs.Count;
                }
            }
        }

        /// <summary>
        /// Copies the `MELMEREN.XSpace.XModelConfig`s of this `MELMEREN.XSpace.XModelConfigs`
        /// collection to a compatible one-dimensional array, starting at the given
        /// index within the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array into which the
        /// `MELMEREN.XSpace.XModelConfig`s of this `MELMEREN.XSpace.XModelConfigs` collection
        /// are to be copied.</param>
        /// <param name="index">The zero-based index in array at which copying
        /// should begin.</param>
        public void CopyTo(Array array, Int32 index)
        {
            lock (this.SyncRoot)
            {
                // Forces loading before copying, so the target array receives the stored configs
                // rather than nothing.
                this.EnsureLoaded();

                this.configs.Values.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize the access to this
        /// collection.
        /// </summary>
        public object SyncRoot
        {
            // SyncRoot is the collection itself. Callers who lock on the instance therefore share
            // the same lock as the members here.
            get { return this; }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the `MELMEREN.XSpace.XModelConfig`s
        /// in this collection.
        /// </summary>
        /// <returns>An enumerator that iterates through the
        /// `MELMEREN.XSpace.XModelConfig`s in this collection.</returns>
        public IEnumerator GetEnumerator()
        {
            IEnumerator enumerator;

            lock (this.SyncRoot)
            {
                // Loads the content first, so enumerating an unloaded collection does not meet a
                // null table.
                this.EnsureLoaded();

                enumerator = this.configs.Values.GetEnumerator();
            }
            return enumerator;
        }

        #endregion
    }
}
