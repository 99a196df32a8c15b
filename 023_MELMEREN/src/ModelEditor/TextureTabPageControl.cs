/*
 * Lets a user give one material subset of a mesh a texture, edit or remove it, and choose how its
 * texture coordinates are generated. A nested MeshProperties object holds the subset being edited
 * and listens to its material and that material's first texture layer. It raises TextureChanged
 * and DefaultTextureMappingChanged, and the control answers by refreshing the preview, the buttons
 * and the "Original" option. Callers set Mesh and then MeshSubset. Setting Mesh resets the mapping
 * choice, clears the subset and rebinds, and BindControls reads the mesh's own coordinates as the
 * default mapping. Every button or mapping action that changes the model raises ModelChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using MELMEREN.XSpace;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.IDE.Controls;
using System.IO;

namespace MELMEREN.ModelEditor
{
    public class TextureTabPageControl : MELMEREN.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private Button btnBrowse;
        private Button btnEditTexture;
        private Button btnRemoveTexture;
        private PictureBox texturePreview;
        private RadioButton rbMapping2;
        private RadioButton rbMapping5;
        private RadioButton rbMapping1;
        private RadioButton rbMapping6;
        private RadioButton rbMapping3;
        private RadioButton rbMapping4;
        private Label lblMappingText;
        private MELMEREN.Windows.Forms.ToolTip toolTip1;

        #region Definitions

        /// <summary>
        /// Wraps the subset being edited, keeps the event subscriptions for its material and that
        /// material's layer 0, and caches a bitmap of the layer 0 texture that is thrown away
        /// whenever the texture may have changed.
        /// </summary>
        private class MeshProperties
            : IDisposable
        {
            private XMaterialMeshSubset editingSubset;

            public XMaterialMeshSubset EditingSubset
            {
                get
                {
                    return editingSubset;
                }
                set
                {
                    // Acts only on a real change, so assigning the same subset again does not
                    // attach a second MaterialChanged handler.
                    if (editingSubset != value)
                    {
                        // The old subset is detached before it is replaced, so its material events
                        // no longer reach this object.
                        if (editingSubset != null)
                            editingSubset.MaterialChanged -= new EventHandler(editingSubset_MaterialChanged);

                        editingSubset = value;
                        OnTextureChanged();
                        if (editingSubset != null)
                            editingSubset.MaterialChanged += new EventHandler(editingSubset_MaterialChanged);

                        // Called by hand to move the layer subscription from the old material to
                        // the new one. With a null subset it clears curMaterial, and in both cases
                        // it raises TextureChanged again.
                        editingSubset_MaterialChanged(null, null);
                    }
                }
            }

            private Bitmap cachedBitmap;

            private void editingSubset_MaterialChanged(object sender, EventArgs e)
            {
                // curMaterial records which material's layer 0 was subscribed to, because
                // editingSubset.Material may already point to a different object by the time this
                // runs.
                if (curMaterial != null)
                    curMaterial.Layers[0].TextureChanged -= new EventHandler(MeshProperties_TextureChanged);

                if (editingSubset != null)
                {
                    curMaterial = editingSubset.Material;
                    if (curMaterial != null)
                        curMaterial.Layers[0].TextureChanged += new EventHandler(MeshProperties_TextureChanged);
                }
                else
                {
                    curMaterial = null;
                }

                OnTextureChanged();
            }

            /// <summary>
            /// The material whose layer 0 TextureChanged is handled right now. It is null when
            /// there is no subset or the subset has no material.
            /// </summary>
            private XMaterial curMaterial;

            private void MeshProperties_TextureChanged(object sender, EventArgs e)
            {
                OnTextureChanged();
            }

            public Texture Texture
            {
                get
                {
                    if (editingSubset == null)
                        return null;

                    // Reads and writes of the layer 0 texture both lock the Layers collection.
                    lock (editingSubset.Material.Layers)
                    {
                        return editingSubset.Material.Layers[0].Texture;
                    }
                }
                set
                {
                    if (editingSubset == null)
                        throw new InvalidOperationException("Editing subset is not set");

                    lock (editingSubset.Material.Layers)
                    {
                        // A texture equal to the current one is not written back to the layer.
                        if (editingSubset.Material.Layers[0].Texture != value)
                            editingSubset.Material.Layers[0].Texture = value;
                    }
                }
            }

            /// <summary>
            /// Channel 0 texture coordinates captured from the mesh when it was bound, or null when
            /// its vertices have none. The "Original" mapping restores these.
            /// </summary>
            private Vector2[] defaultTextureMapping;

            public bool HasDefaultTextureMapping
            {
                get
                {
                    return defaultTextureMapping != null;
                }
            }

            public Vector2[] DefaultTextureMapping
            {
                get
                {
                    return defaultTextureMapping;
                }
                set
                {
                    if (defaultTextureMapping != value)
                    {
                        defaultTextureMapping = value;
                        OnDefaultTextureMappingChanged();
                    }
                }
            }

            /// <summary>
            /// The cached bitmap is disposed before subscribers run, so a CachedBitmap read from
            /// inside a handler rebuilds it from the current texture.
            /// </summary>
            private void OnTextureChanged()
            {
                if (cachedBitmap != null)
                {
                    cachedBitmap.Dispose();
                    cachedBitmap = null;
                }

                EventHandler temp = TextureChanged;

                if (temp != null)
                    TextureChanged(this, EventArgs.Empty);
            }

            public event EventHandler TextureChanged;

            private void OnDefaultTextureMappingChanged()
            {
                EventHandler temp = DefaultTextureMappingChanged;

                if (temp != null)
                    DefaultTextureMappingChanged(this, EventArgs.Empty);
            }

            public event EventHandler DefaultTextureMappingChanged;

            /// <summary>
            /// Built lazily from Texture and reused until the next OnTextureChanged, which disposes
            /// it. It is null when there is no subset or no texture, so holders should copy it, as
            /// the control does.
            /// </summary>
            public Bitmap CachedBitmap
            {
                get
                {
                    if (cachedBitmap != null)
                        return cachedBitmap;

                    Texture texture = Texture;
                    if (texture == null)
                        return null;

                    cachedBitmap = XSpaceUtility.CreateBitmap(texture);
                    return cachedBitmap;
                }
            }

            #region IDisposable Members

            /// <summary>
            /// Clearing EditingSubset through its property detaches the material and layer handlers
            /// and disposes the cached bitmap.
            /// </summary>
            public void Dispose()
            {
                defaultTextureMapping = null;
                EditingSubset = null;
            }


            #endregion
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                if (meshProperties != null)
                {
                    meshProperties.Dispose();
                    meshProperties = null;
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnEditTexture = new System.Windows.Forms.Button();
            this.btnRemoveTexture = new System.Windows.Forms.Button();
            this.texturePreview = new System.Windows.Forms.PictureBox();
            this.rbMapping2 = new System.Windows.Forms.RadioButton();
            this.rbMapping5 = new System.Windows.Forms.RadioButton();
            this.rbMapping1 = new System.Windows.Forms.RadioButton();
            this.rbMapping6 = new System.Windows.Forms.RadioButton();
            this.rbMapping3 = new System.Windows.Forms.RadioButton();
            this.rbMapping4 = new System.Windows.Forms.RadioButton();
            this.lblMappingText = new System.Windows.Forms.Label();
            this.toolTip1 = new MELMEREN.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.texturePreview)).BeginInit();
            this.SuspendLayout();
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.btnBrowse.Location = new System.Drawing.Point(87, 3);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(92, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnEditTexture
            // 
            this.btnEditTexture.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.btnEditTexture.Location = new System.Drawing.Point(87, 61);
            this.btnEditTexture.Name = "btnEditTexture";
            this.btnEditTexture.Size = new System.Drawing.Size(92, 23);
            this.btnEditTexture.TabIndex = 3;
            this.btnEditTexture.Text = "Edit texture";
            this.btnEditTexture.UseVisualStyleBackColor = true;
            this.btnEditTexture.Click += new System.EventHandler(this.btnEditTexture_Click);
            // 
            // btnRemoveTexture
            // 
            this.btnRemoveTexture.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.btnRemoveTexture.Location = new System.Drawing.Point(87, 32);
            this.btnRemoveTexture.Name = "btnRemoveTexture";
            this.btnRemoveTexture.Size = new System.Drawing.Size(92, 23);
            this.btnRemoveTexture.TabIndex = 2;
            this.btnRemoveTexture.Text = "Remove texture";
            this.btnRemoveTexture.UseVisualStyleBackColor = true;
            this.btnRemoveTexture.Click += new System.EventHandler(this.btnRemoveTexture_Click);
            // 
            // texturePreview
            // 
            this.texturePreview.BackColor = System.Drawing.Color.White;
            this.texturePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.texturePreview.Location = new System.Drawing.Point(3, 3);
            this.texturePreview.Name = "texturePreview";
            this.texturePreview.Size = new System.Drawing.Size(81, 81);
            this.texturePreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.texturePreview.TabIndex = 1;
            this.texturePreview.TabStop = false;
            this.texturePreview.Click += new System.EventHandler(this.texturePreview_Click);
            // 
            // rbMapping2
            // 
            this.rbMapping2.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.rbMapping2.Location = new System.Drawing.Point(27, 142);
            this.rbMapping2.Name = "rbMapping2";
            this.rbMapping2.Size = new System.Drawing.Size(154, 25);
            this.rbMapping2.TabIndex = 5;
            this.rbMapping2.TabStop = true;
            this.rbMapping2.Text = "Spherical";
            this.rbMapping2.UseVisualStyleBackColor = true;
            this.rbMapping2.CheckedChanged += new System.EventHandler(this.rbMapping2_CheckedChanged);
            // 
            // rbMapping5
            // 
            this.rbMapping5.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.rbMapping5.Location = new System.Drawing.Point(27, 217);
            this.rbMapping5.Name = "rbMapping5";
            this.rbMapping5.Size = new System.Drawing.Size(154, 25);
            this.rbMapping5.TabIndex = 8;
            this.rbMapping5.TabStop = true;
            this.rbMapping5.Text = "Axis Y";
            this.rbMapping5.UseVisualStyleBackColor = true;
            this.rbMapping5.CheckedChanged += new System.EventHandler(this.rbMapping5_CheckedChanged);
            // 
            // rbMapping1
            // 
            this.rbMapping1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.rbMapping1.Location = new System.Drawing.Point(27, 117);
            this.rbMapping1.Name = "rbMapping1";
            this.rbMapping1.Size = new System.Drawing.Size(154, 25);
            this.rbMapping1.TabIndex = 4;
            this.rbMapping1.TabStop = true;
            this.rbMapping1.Text = "Original";
            this.rbMapping1.UseVisualStyleBackColor = true;
            this.rbMapping1.CheckedChanged += new System.EventHandler(this.rbMapping1_CheckedChanged);
            // 
            // rbMapping6
            // 
            this.rbMapping6.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.rbMapping6.Location = new System.Drawing.Point(27, 242);
            this.rbMapping6.Name = "rbMapping6";
            this.rbMapping6.Size = new System.Drawing.Size(154, 25);
            this.rbMapping6.TabIndex = 9;
            this.rbMapping6.TabStop = true;
            this.rbMapping6.Text = "Axis Z";
            this.rbMapping6.UseVisualStyleBackColor = true;
            this.rbMapping6.CheckedChanged += new System.EventHandler(this.rbMapping6_CheckedChanged);
            // 
            // rbMapping3
            // 
            this.rbMapping3.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.rbMapping3.Location = new System.Drawing.Point(27, 167);
            this.rbMapping3.Name = "rbMapping3";
            this.rbMapping3.Size = new System.Drawing.Size(154, 25);
            this.rbMapping3.TabIndex = 6;
            this.rbMapping3.TabStop = true;
            this.rbMapping3.Text = "Cube";
            this.rbMapping3.UseVisualStyleBackColor = true;
            this.rbMapping3.CheckedChanged += new System.EventHandler(this.rbMapping3_CheckedChanged);
            // 
            // rbMapping4
            // 
            this.rbMapping4.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.rbMapping4.Location = new System.Drawing.Point(27, 192);
            this.rbMapping4.Name = "rbMapping4";
            this.rbMapping4.Size = new System.Drawing.Size(154, 25);
            this.rbMapping4.TabIndex = 7;
            this.rbMapping4.TabStop = true;
            this.rbMapping4.Text = "Axis X";
            this.rbMapping4.UseVisualStyleBackColor = true;
            this.rbMapping4.CheckedChanged += new System.EventHandler(this.rbMapping4_CheckedChanged);
            // 
            // lblMappingText
            // 
            this.lblMappingText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.lblMappingText.Location = new System.Drawing.Point(15, 91);
            this.lblMappingText.Name = "lblMappingText";
            this.lblMappingText.Size = new System.Drawing.Size(169, 23);
            this.lblMappingText.TabIndex = 3;
            this.lblMappingText.Text = "label1";
            this.lblMappingText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolTip1
            // 
            this.toolTip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 238);
            this.toolTip1.TrackingPosition = new System.Drawing.Point(0, 0);
            // 
            // TextureTabPageControl
            // 
            this.AutoScroll = false;
            this.Controls.Add(this.lblMappingText);
            this.Controls.Add(this.rbMapping1);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnRemoveTexture);
            this.Controls.Add(this.rbMapping2);
            this.Controls.Add(this.rbMapping3);
            this.Controls.Add(this.rbMapping4);
            this.Controls.Add(this.btnEditTexture);
            this.Controls.Add(this.rbMapping5);
            this.Controls.Add(this.rbMapping6);
            this.Controls.Add(this.texturePreview);
            this.Name = "TextureTabPageControl";
            this.Size = new System.Drawing.Size(184, 273);
            ((System.ComponentModel.ISupportInitialize)(this.texturePreview)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The handlers are attached and then called once by hand, so the preview, the Edit and
        /// Remove buttons and the "Original" option start in the no-subset, no-mapping state.
        /// BindControls then disables browsing and the other mappings, because no mesh is set yet.
        /// </summary>
        public TextureTabPageControl()
        {
            InitializeComponent();

            meshProperties = new MeshProperties();
            meshProperties.DefaultTextureMappingChanged += new EventHandler(meshProperties_DefaultTextureMappingChanged);
            meshProperties.TextureChanged += new EventHandler(meshProperties_TextureChanged);

            meshProperties_DefaultTextureMappingChanged(null, null);
            meshProperties_TextureChanged(null, null);

            BindControls();
        }

        /// <summary>
        /// The preview gets a clone, because the cached bitmap is disposed on the next texture
        /// change. Edit and Remove are enabled only while a texture bitmap exists.
        /// </summary>
        private void meshProperties_TextureChanged(object sender, EventArgs e)
        {
            Bitmap bmp = meshProperties.CachedBitmap;

            if (bmp == null)
            {
                texturePreview.Visible = false;
            }
            else
            {
                texturePreview.Image = (Bitmap)bmp.Clone();
                texturePreview.Visible = true;
            }

            btnEditTexture.Enabled = btnRemoveTexture.Enabled = (bmp != null);
        }

        private void meshProperties_DefaultTextureMappingChanged(object sender, EventArgs e)
        {
            // "Original" is offered only when the bound mesh had texture coordinates to restore.
            rbMapping1.Enabled = meshProperties.HasDefaultTextureMapping;
        }


        /// <summary>
        /// Replaces the designer's texts and sets tooltips for each button, label and mapping
        /// option from the localized resources.
        /// </summary>
        protected internal override void OnLocalizationChanged(EventArgs e)
        {
            base.OnLocalizationChanged(e);

            btnBrowse.Text = GetString("btnBrowse.Text");
            btnEditTexture.Text = GetString("btnEditTexture.Text");
            btnRemoveTexture.Text = GetString("btnRemoveTexture.Text");
            lblMappingText.Text = GetString("lblMappingText.Text");

            rbMapping1.Text = GetString("rbMapping1.Text");
            rbMapping2.Text = GetString("rbMapping2.Text");
            rbMapping3.Text = GetString("rbMapping3.Text");
            rbMapping4.Text = GetString("rbMapping4.Text");
            rbMapping5.Text = GetString("rbMapping5.Text");
            rbMapping6.Text = GetString("rbMapping6.Text");

            toolTip1.SetToolTip(rbMapping1, GetString("rbMapping1.ToolTip"));
            toolTip1.SetToolTip(rbMapping2, GetString("rbMapping2.ToolTip"));
            toolTip1.SetToolTip(rbMapping3, GetString("rbMapping3.ToolTip"));
            toolTip1.SetToolTip(rbMapping4, GetString("rbMapping4.ToolTip"));
            toolTip1.SetToolTip(rbMapping5, GetString("rbMapping5.ToolTip"));
            toolTip1.SetToolTip(rbMapping6, GetString("rbMapping6.ToolTip"));
        }

        private string GetString(string value)
        {
            // All keys share this control's full name as prefix, e.g. "btnBrowse.Text" becomes
            // "MELMEREN.ModelEditor.TextureTabPageControl.btnBrowse.Text".
            return LocalizationManager.GetString("MELMEREN.ModelEditor.TextureTabPageControl." + value);
        }

        /// <summary>
        /// Loads an image file chosen by the user into layer 0 of the edited subset's material.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (meshProperties == null)
                return;

            OpenFileDialog curOpenFile = new OpenFileDialog();
            curOpenFile.Filter = LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.AllSupportedTypes") + "|*.bmp;*.jpg;*.jpeg;*.jpe;*.jfif;*.gif;*.tif;*.tiff;*.png;*.ico" +
                "|" + LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.BMP") + "|*.bmp" +
                "|" + LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.JPEG") + "|*.jpg;*.jpeg;*.jpe;*.jfif" +
                "|" + LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.GIF") + "|*.gif" +
                "|" + LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.TIFF") + "|*.tif;*.tiff" +
                "|" + LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.PNG") + "|*.png" +
                "|" + LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.ICO") + "|*.ico" +
                "|" + LocalizationManager.GetString("MELMEREN.ModelEditor.BasicModelEditorPanel.TextureFilter.AllFiles") + "|*.*";
            if (curOpenFile.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                // When the subset had no texture yet, the material is reset to white diffuse,
                // black specular and emissive, and zero sharpness before the texture is attached.
                if (meshProperties.Texture == null)
                {
                    XMaterial material = meshProperties.EditingSubset.Material;
                    material.SpecularColor = Color.Black;
                    material.EmissiveColor = Color.Black;
                    material.SpecularSharpness = 0.0F;
                    material.DiffuseColor = Color.White;
                }

                // ModelChanged is raised before loading. If CreateTexture throws, the color
                // changes above stay in place and the error is shown by the catch below.
                OnModelChanged();
                
                meshProperties.Texture = XSpace.XSpace.CreateTexture(curOpenFile.FileName);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandledExceptionForm.ShowHandledException(ex);
            }
        }

        /// <summary>
        /// Round-trips the texture through an external image editor, using a temporary PNG file and
        /// its write time to detect whether it was saved.
        /// </summary>
        private void btnEditTexture_Click(object sender, EventArgs e)
        {
            // Getting service
            IImageEditorService service = (IImageEditorService)XServiceManager.Services[typeof(IImageEditorService)];
            if (service == null)
                throw new InvalidOperationException("Cannot locate service");

            // Getting texture
            Texture tex = meshProperties.Texture;

            // Saving temporary file
            string tempFile = null;
            DateTime lastWriteTimeUtc = DateTime.UtcNow;
            try
            {
                // GetTempFileName creates an empty .tmp file. Changing the extension yields a
                // separate .png path, which SaveTexture writes.
                tempFile = Path.ChangeExtension(Path.GetTempFileName(), ".png");
                XSpace.XSpace.SaveTexture(tex, tempFile, ImageFileFormat.Png, true);
                // The timestamp is taken after saving, so only a later write by the editor counts
                // as a change.
                lastWriteTimeUtc = File.GetLastWriteTimeUtc(tempFile);

                // Editing file
                service.EditImage(tempFile, true);

                // Checking changes
                if (File.Exists(tempFile))
                {
                    DateTime newLastWriteTimeUtc = File.GetLastWriteTimeUtc(tempFile);

                    // Only a strictly newer write time triggers a reload. An editor that closes
                    // without saving leaves the texture untouched.
                    if (newLastWriteTimeUtc > lastWriteTimeUtc)
                    {
                        // We should replace texture
                        XSpace.XSpace.RemoveFromTexturePool(tex);
                        Texture newTex = XSpace.XSpace.CreateTexture(tempFile);
                        meshProperties.Texture = newTex;

                        OnModelChanged();
                    }

                    // The temp file is deleted only when it still exists after editing.
                    File.Delete(tempFile);
                }
            }
            catch (Exception ex)
            {
                HandledExceptionForm.ShowHandledException(ex);
            }
        }

        private void btnRemoveTexture_Click(object sender, EventArgs e)
        {
            if (meshProperties == null)
                return;

            // Setting a null texture changes layer 0, and through TextureChanged the preview is
            // hidden and Edit and Remove are disabled.
            meshProperties.Texture = null;
            OnModelChanged();
        }

        private void texturePreview_Click(object sender, EventArgs e)
        {
            // Clicking the preview runs the same edit round-trip as the Edit button.
            btnEditTexture_Click(sender, e);
        }

        public event EventHandler ModelChanged;
        protected void OnModelChanged()
        {
            // The local copy keeps a handler removed on another thread from turning the call into
            // a null invocation.
            EventHandler temp = ModelChanged;

            if (temp != null)
                temp(this, EventArgs.Empty);
        }

        private XMaterialMesh mesh;
        [DefaultValue(null)]
        [Browsable(false)]
        public XMaterialMesh Mesh
        {
            get
            {
                return mesh;
            }
            set
            {
                if (value != mesh)
                {
                    // mesh is cleared first, so checking rbMapping1 here finds no mesh in
                    // CreateTextureMapping and regenerates coordinates for neither the old mesh
                    // nor the new one.
                    mesh = null;
                    rbMapping1.Checked = true;
                    mesh = value;
                    // The old subset belongs to the previous mesh, so it is dropped. The caller
                    // sets MeshSubset afterwards.
                    meshProperties.EditingSubset = null;
                    BindControls();
                }
            }
        }

        private MeshProperties meshProperties;
        [Browsable(false)]
        [DefaultValue(null)]
        public XMaterialMeshSubset MeshSubset
        {
            get
            {
                // meshProperties is null once the control has been disposed.
                if (meshProperties == null)
                    throw new InvalidOperationException("Invalid mesh properties");

                return meshProperties.EditingSubset;
            }
            set
            {
                if (meshProperties == null)
                    throw new InvalidOperationException("Invalid mesh properties");

                meshProperties.EditingSubset = value;
            }
        }

        /// <summary>
        /// Enables the controls that need a mesh and recaptures the default mapping from it.
        /// Without a mesh, it also clears the subset and disables browsing and the generated
        /// mappings.
        /// </summary>
        private void BindControls()
        {
            if (mesh != null)
            {
                // Coordinates are read only when the vertex format carries a texture coordinate
                // set. Otherwise there is nothing for "Original" to restore.
                if ((mesh.Mesh.VertexFormat & VertexFormats.Texture1) == VertexFormats.Texture1)
                {
                    meshProperties.DefaultTextureMapping = XSpaceUtility.GetMeshTextureCoordinates(mesh.Mesh, 0);
                }
                else
                {
                    meshProperties.DefaultTextureMapping = null;
                }

                btnBrowse.Enabled = true;

                rbMapping2.Enabled = true;
                rbMapping3.Enabled = true;
                rbMapping4.Enabled = true;
                rbMapping5.Enabled = true;
                rbMapping6.Enabled = true;
            }
            else
            {
                meshProperties.DefaultTextureMapping = null;

                meshProperties.EditingSubset = null;

                btnBrowse.Enabled = false;

                rbMapping2.Enabled = false;
                rbMapping3.Enabled = false;
                rbMapping4.Enabled = false;
                rbMapping5.Enabled = false;
                rbMapping6.Enabled = false;
            }
        }

        #region Texture mapping management

        /// <summary>
        /// Regenerates channel 0 coordinates only for the subset's vertex range. For example,
        /// VertexStart 100 and VertexCount 50 cover vertices 100 through 149. Nothing happens while
        /// no mesh is bound.
        /// </summary>
        private void CreateTextureMapping(IXTextureMappingAlgorithm algorithm)
        {
            if (mesh != null)
            {
                int startVertex = MeshSubset.VertexStart;
                int vertexCount = MeshSubset.VertexCount;
                mesh.CreateTextureMapping(0, algorithm, startVertex, vertexCount);

                OnModelChanged();
            }
        }

        private void rbMapping6_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both the button being unchecked and the one being checked.
            // Each handler acts only for the checked one, so a switch runs one algorithm.
            if (rbMapping6.Checked)
            {
                CreateTextureMapping(XTextureMapping.AxisZAlgorithm);
            }
        }

        private void rbMapping5_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMapping5.Checked)
            {
                CreateTextureMapping(XTextureMapping.AxisYAlgorithm);
            }
        }

        private void rbMapping4_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMapping4.Checked)
            {
                CreateTextureMapping(XTextureMapping.AxisXAlgorithm);
            }
        }

        private void rbMapping3_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMapping3.Checked)
            {
                CreateTextureMapping(XTextureMapping.CubeAlgorithm);
            }
        }

        private void rbMapping2_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMapping2.Checked)
            {
                CreateTextureMapping(XTextureMapping.SphericalAlgorithm);
            }
        }

        private void rbMapping1_CheckedChanged(object sender, EventArgs e)
        {
            // "Original" writes back the coordinates captured in BindControls through a custom
            // algorithm. It does nothing when the mesh had none.
            if (rbMapping1.Checked &&
                meshProperties.HasDefaultTextureMapping)
            {
                CreateTextureMapping(new XTextureMappingCustomAlgorithm(meshProperties.DefaultTextureMapping));
            }
        }

        #endregion
    }
}
