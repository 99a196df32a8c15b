using System.Xml.Serialization;

namespace MELMEREN.XSpace {
    /// <summary>
    /// Located a XModelConfig for a mesh
    /// </summary>
    [XmlRoot("ModelSettings")]
    public class XMeshModelCfgSettings {
        /// <summary>
        /// Gets or Sets the model cull mode
        /// </summary>
        [XmlElement("CullMode")]
        public MELMEREN.XSpace.XMaterialCullMode CullMode =
            MELMEREN.XSpace.XMaterialCullMode.CounterClockwise;
    }
    /// <summary>
    /// Represents the settings used by the XMeshModel.
    /// </summary>
    public class XMeshModelConfigs : XModelConfigs {
        internal XMeshModelCfgSettings settings;

        protected internal XMeshModelConfigs(MELMEREN.XSpace.XMeshModel model)
            : base(model) {
        }
        /// <summary>
        /// Calls base implementation and creates empty settings for this model.
        /// </summary>
        protected override void CreateEmptyContent() {
            base.CreateEmptyContent();
            settings = new XMeshModelCfgSettings();
        }
        /// <summary>
        /// Calls base implementation and loads the settings for this model.
        /// </summary>
        protected override void LoadContent(System.Xml.XmlReader reader) {
            // Fresh settings start at CounterClockwise, so the cull mode is cleared before the
            // loop below ORs each parsed flag into it.
            settings = new XMeshModelCfgSettings();
            settings.CullMode = XMaterialCullMode.Unspecified;

            reader.ReadStartElement("ModelSettings");
            reader.ReadStartElement("CullMode");
            string cfgSet = reader.ReadString();
            // This accepts the flags text from Enum.ToString, such as "A, B". The split leaves
            // empty pieces, which are skipped. An unknown name makes Enum.Parse throw.
            string[] sf = cfgSet.Split(new char[] { ' ', ',' });
            for (int i = 0; i < sf.Length; i++) {
                if (sf[i].Trim().Length != 0) {
                    settings.CullMode |=
                        (XMaterialCullMode)System.Enum.Parse(
                            typeof(MELMEREN.XSpace.XMaterialCullMode), sf[i]);
                }
            }
            // The end tags are read in reverse order, CullMode first and then ModelSettings,
            // before the base reads its own part.
            reader.ReadEndElement();
            reader.ReadEndElement();

            base.LoadContent(reader);
        }
        /// <summary>
        /// Calls base implementation and saves the settings for this model.
        /// </summary>
        protected override void SaveContent(System.Xml.XmlWriter writer) {
            // The write order must mirror LoadContent: the mesh settings come first and the base
            // content comes after.
            writer.WriteStartElement("ModelSettings");
            writer.WriteStartElement("CullMode");
            writer.WriteString(settings.CullMode.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();

            base.SaveContent(writer);
        }

        /// <summary>
        /// Gets or Sets the Cull Mode of the model.
        /// </summary>
        public XMaterialCullMode CullMode {
            get {
                lock (SyncRoot) {
                    // EnsureLoaded fills settings before any read or write, so the field is only
                    // touched after loading.
                    EnsureLoaded();
                    return settings.CullMode;
                }
            }
            set {
                lock (SyncRoot) {
                    EnsureLoaded();
                    settings.CullMode = value;
                }
            }
        }
    }
}
