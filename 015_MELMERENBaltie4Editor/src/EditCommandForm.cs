/*
 * Creates or edits one command icon: it loads the command's English and Czech tooltips from two
 * XML string files and its prototype data from IconPrototypeManager, then on OK writes them back
 * to those files, to the prototype XML file, to IconPrototypeManager's in-memory lists and into
 * the shared glyph sheet PNG. The constructor picks new-command mode when no glyph is passed, and
 * OnLoad removes whichever of the group panel or the command panel does not apply. The icon
 * picture lives in GraphicsTheme.ImageList at glyphImageIndex, which the picture buttons read and
 * replace and which Cancel restores from the copy taken in OnLoad. Data file paths are built from
 * Application.StartupPath, and whenever one is missing the user is asked to pick a file instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml;
using MELMEREN.Baltie4.IconCode;
using System.Globalization;

namespace MELMEREN.Baltie4.Editor
{
    public partial class EditCommandForm : MELMEREN.Windows.Forms.PersistForm
    {
        /// <summary>
        /// Each path starts with a backslash so plain concatenation with Application.StartupPath
        /// works; TooltipsPath is a folder to which "strings.xml" or "strings.cs-CZ.xml" is
        /// appended.
        /// </summary>
        private const string TooltipsPath = "\\..\\..\\..\\MELMEREN.Baltie4.IconCode\\l10n\\";
        private const string IconPrototypesPath = "\\..\\..\\..\\MELMEREN.Baltie4.IconCode\\Templates\\IconPrototypes.xml";
        private const string StandartGlyphsPath = "\\..\\..\\..\\MELMEREN.Baltie4.Editor\\Images\\StandartGlyphs.png";
        /// <summary>
        /// btnOK opens this copy as a Bitmap instead of the sheet itself, because a Bitmap loaded
        /// with FromFile keeps its source file locked and the sheet must be overwritten while the
        /// bitmap is open.
        /// </summary>
        private const string TempStandartGlyphsPath = "\\..\\..\\..\\MELMEREN.Baltie4.Editor\\Images\\StandartGlyphs.tmp.png";
        
        /// <summary>
        /// One-cell preview placed in pnlSelectedIcon; btnOK refuses to proceed while it holds no
        /// command.
        /// </summary>
        private GlyphTableControl selectedIconTableControl;
        
        /// <summary>
        /// Set in the constructor when no glyph is given; it gates the prototype type check, the
        /// creation of a new IconPrototype element and the in-memory registration in btnOK.
        /// </summary>
        private bool newCommand;
        /// <summary>
        /// Decides which panel OnLoad keeps and whether btnOK writes a FakeUnion element or an
        /// IconPrototype element.
        /// </summary>
        private bool isGroupCommand;

        /// <summary>
        /// Slot of the picture in GraphicsTheme.ImageList, or -1 while a new command has no
        /// picture; SetIconPicture reserves a slot on first use.
        /// </summary>
        private int glyphImageIndex;
        private MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph;
        /// <summary>
        /// Picture that was in the slot when OnLoad finished for an existing command; btnCancel
        /// writes it back so picture changes made in the dialog are undone.
        /// </summary>
        private Bitmap backupGlyphImage;

        /// <summary>
        /// Slot of the icon picture in GraphicsTheme.ImageList.
        /// </summary>
        public int GlyphImageIndex
        {
            get { return glyphImageIndex; }
            // Negative values are ignored, so -1 cannot be set from outside; only the constructor
            // sets it.
            set { if (value >= 0) glyphImageIndex = value; }
        }

        /// <summary>
        /// Read live from tbName, so it is empty for a new command until the user types a name.
        /// </summary>
        public string CommnandName { get { return tbName.Text; } }

        #region AccessToComponents
        /// <summary>
        /// Raw text box contents exposed to callers with no trimming or validation.
        /// </summary>
        public string TooltipEn { get { return tbTooltipEn.Text; } }
        public string TooltipCz { get { return tbTooltipCz.Text; } }
        public string TooltipDescriptionEn { get { return tbTooltipDescriptionEn.Text; } }
        public string TooltipDescriptionCz { get { return tbTooltipDescriptionCz.Text; } }
        public string MethodCall { get { return tbMethodCall.Text; } }
        public string Categories { get { return tbCategories.Text; } }
        public string ReturnType { get { return tbReturnType.Text; } }
        public string DynamicHelp { get { return tbDynamicHelp.Text; } }
        public string PrototypeType { get { return tbPrototypeType.Text; } }
        /// <summary>
        /// Command names separated by '#', the same separator OnLoad uses when filling the box.
        /// </summary>
        public string GroupCommands { get { return rtbGroupCommands.Text; } }
        #endregion


        /// <summary>
        /// No glyph means new-command mode with an empty preview.
        /// </summary>
        public EditCommandForm() : this(null, false) { }
        public EditCommandForm(bool isGroupCommand) : this(null, isGroupCommand) { }

        /// <summary>
        /// Group mode is chosen by the glyph's runtime type: a FakeUnionGlyph is edited as a group
        /// command.
        /// </summary>
        public EditCommandForm(Glyph editedGlyph)
            : this(editedGlyph, editedGlyph is FakeUnionGlyph)
        { }

        /// <summary>
        /// Builds the read-only preview table (no reordering, dragging or dropping) that fills
        /// pnlSelectedIcon, then either shows the edited glyph's command or starts a new command
        /// with glyphImageIndex -1.
        /// </summary>
        public EditCommandForm(Glyph editedGlyph, bool isGroupCommand)
        {
            // Must run first, since the lines below use pnlSelectedIcon, which it creates.
            InitializeComponent();
            this.glyph = editedGlyph;

            this.isGroupCommand = isGroupCommand;
            selectedIconTableControl = new GlyphTableControl();
            selectedIconTableControl.ReorderMode = false;
            selectedIconTableControl.Dock = DockStyle.Fill;
            
            selectedIconTableControl.AutoDragDrop = false;
            selectedIconTableControl.AutoSize = false;
            selectedIconTableControl.BitmapCaching = false;

            selectedIconTableControl.AllowDrop = false;
            selectedIconTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Sunken;

            pnlSelectedIcon.Controls.Add(selectedIconTableControl);
            if (glyph != null)
            {
                // Existing glyph: the preview shows its command at once, so btnOK's preview check
                // passes without a picture change.
                selectedIconTableControl.InitializeCells(new IconCommand[] { glyph.IconCommand });
                this.newCommand = false;
            }
            else
            {
                this.newCommand = true;
                this.glyphImageIndex = -1;
            }
        }

        /// <summary>
        /// Removes the unused panel, then for an existing command fills every box from the tooltip
        /// files and the prototype data; a new command leaves all boxes empty.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Both panels are placed at the same location in the designer, so one has to be
            // removed or they overlap.
            if (isGroupCommand)
            {
                this.Controls.Remove(pnlCommandEdit);
            }
            else
            {
                this.Controls.Remove(pnlGroupEdit);
            }
            if (!newCommand)
            {
                this.tbName.Text = glyph.IconCommand.GetName();
                // The name is locked because it is the key for the tooltip entries and for the
                // prototype lookups in btnOK.
                this.tbName.Enabled = false;

                // Tooltip keys follow the pattern "MELMEREN.Baltie4.IconCode.<name>.ToolTip", with
                // ".Description" added for the description.
                string tooltipName = "MELMEREN.Baltie4.IconCode." + glyph.IconCommand.GetName() + ".ToolTip";
                string tooltipDescriptionName = "MELMEREN.Baltie4.IconCode." + glyph.IconCommand.GetName() + ".ToolTip.Description";

                string strings = Application.StartupPath + TooltipsPath + "strings.xml";
                if (!File.Exists(strings))
                {
                    // If the file is missing, the user is asked for it. Cancelling leaves the rest
                    // of OnLoad undone: no prototype data is shown, backupGlyphImage stays
                    // null and OK is disabled.
                    System.Windows.Forms.FileDialog fd = new SaveFileDialog();
                    fd.Title = "Choose file with english tooltips (strings.xml).";
                    // A SaveFileDialog only returns a chosen path here; nothing is written by it.
                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        strings = fd.FileName;
                    }
                    else { btnOK.Enabled = false; return; }
                }

                // Same lookup and fallback dialog for the Czech string file.
                string stringsCz = Application.StartupPath + TooltipsPath + "strings.cs-CZ.xml";
                if (!File.Exists(stringsCz))
                {
                    System.Windows.Forms.FileDialog fd = new SaveFileDialog();
                    fd.Title = "Choose file with czech tooltips (strings.cs-CZ.xml).";
                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        stringsCz = fd.FileName;
                    }
                    else { btnOK.Enabled = false; return; }
                }

                // With XmlResolver set to null, no external DTD or entity is fetched while
                // loading.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(strings);
                // Every resource element is scanned; a match counts even when its first child is
                // not a CDATA section, in which case the box keeps its current text.
                XmlNodeList nodeList = doc.GetElementsByTagName("resource");
                int numOfGoodNodes = 0;

                foreach (XmlNode curr in nodeList)
                {
                    if (curr.Attributes["name"] != null && curr.Attributes["name"].Value == tooltipName)
                    {
                        XmlNode cData = curr.ChildNodes[0];
                        if (cData is XmlCDataSection)
                        {
                            tbTooltipEn.Text = (cData as XmlCDataSection).Value;
                        }
                        numOfGoodNodes++;
                        
                        // Two matches end the scan; if the same key occurs twice before the other
                        // one, the scan stops before the other key is read.
                        if (numOfGoodNodes == 2) { break; }
                    }
                    else if (curr.Attributes["name"] != null && curr.Attributes["name"].Value == tooltipDescriptionName)
                    {
                        XmlNode cData = curr.ChildNodes[0];
                        if (cData is XmlCDataSection)
                        {
                            tbTooltipDescriptionEn.Text = (cData as XmlCDataSection).Value;
                        }
                        numOfGoodNodes++;

                        if (numOfGoodNodes == 2) { break; }
                    }
                }

                // The Czech file is read the same way, reusing the keys built above.
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(stringsCz);
                nodeList = doc.GetElementsByTagName("resource");
                numOfGoodNodes = 0;

                foreach (XmlNode curr in nodeList)
                {
                    if (curr.Attributes["name"] != null && curr.Attributes["name"].Value == tooltipName)
                    {
                        XmlNode cData = curr.ChildNodes[0];
                        if (cData is XmlCDataSection)
                        {
                            tbTooltipCz.Text = (cData as XmlCDataSection).Value;
                        }
                        numOfGoodNodes++;

                        if (numOfGoodNodes == 2) { break; }
                    }
                    else if (curr.Attributes["name"] != null && curr.Attributes["name"].Value == tooltipDescriptionName)
                    {
                        XmlNode cData = curr.ChildNodes[0];
                        if (cData is XmlCDataSection)
                        {
                            tbTooltipDescriptionCz.Text = (cData as XmlCDataSection).Value;
                        }
                        numOfGoodNodes++;

                        if (numOfGoodNodes == 2) { break; }
                    }
                }

                // Taken from the edited glyph so the picture buttons and btnOK work on its
                // existing slot.
                glyphImageIndex = glyph.ImageIndex;
                // Captured only after all earlier returns, so when a string file dialog was
                // cancelled there is nothing for Cancel to restore.
                backupGlyphImage = GraphicsTheme.ImageList.Images[glyphImageIndex];
                if (isGroupCommand)
                {
                    // The group command's Type names are joined with '#', e.g. {"Left","Right"} is
                    // shown as "Left#Right".
                    rtbGroupCommands.Text = String.Join("#", (glyph.IconCommand as FakeUnionCommand).Type);
                }
                else
                {
                    // Prototype found by the command name just put into tbName.
                    IconPrototypeManager.IconPrototype ip = IconPrototypeManager.GetIconPrototype(CommnandName);
                    if (ip != null)
                    {
                        tbPrototypeType.Text = ip.PrototypeType.ToString();
                        tbReturnType.Text = ip.ReturnType;
                        tbMethodCall.Text = ip.MethodCall;
                        tbDynamicHelp.Text = ip.DynamicHelp;
                        // Categories joined with ';', the separator btnOK splits on, e.g.
                        // {"2D","3D"} becomes "2D;3D".
                        tbCategories.Text = String.Join(";", ip.ConstraintTemplateCategory);
                    }
                    else
                    {
                        // Hidden rather than removed; btnOK checks pnlCommandEdit.Visible and then
                        // skips updating any existing IconPrototype element.
                        pnlCommandEdit.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the designer texts with localized strings, each looked up as the control name
        /// plus ".Text", or "Text" for the form caption.
        /// </summary>
        protected override void OnLocalizationChanged(EventArgs e)
        {
            base.OnLocalizationChanged(e);
            this.Text = GetString("Text");
            this.lblCategories.Text = GetString("lblCategories.Text");
            this.lblCategoriesDesc.Text = GetString("lblCategoriesDesc.Text");
            this.lblDynamicHelp.Text = GetString("lblDynamicHelp.Text");
            this.lblDynamicHelpDesc.Text = GetString("lblDynamicHelpDesc.Text");
            this.lblGroupCommands.Text = GetString("lblGroupCommands.Text");
            this.lblMethodCall.Text = GetString("lblMethodCall.Text");
            this.lblMethodCallDesc.Text = GetString("lblMethodCallDesc.Text");
            this.lblName.Text = GetString("lblName.Text");
            this.lblPrototypeType.Text = GetString("lblPrototypeType.Text");
            this.lblPrototypeTypeDesc.Text = GetString("lblPrototypeTypeDesc.Text");
            this.lblReturnType.Text = GetString("lblReturnType.Text");
            this.lblReturnTypeDesc.Text = GetString("lblReturnTypeDesc.Text");
            this.lblTooltipCz.Text = GetString("lblTooltipCz.Text");
            this.lblTooltipDescriptionCz.Text = GetString("lblTooltipDescriptionCz.Text");
            this.lblTooltipDescriptionEn.Text = GetString("lblTooltipDescriptionEn.Text");
            this.lblTooltipEn.Text = GetString("lblTooltipEn.Text");
            this.btnCancel.Text = GetString("btnCancel.Text");
            this.btnLoadIconPicture.Text = GetString("btnLoadIconPicture.Text");
            this.btnSaveIconPicture.Text = GetString("btnSaveIconPicture.Text");
            this.btnOK.Text = GetString("btnOK.Text");
        }

        /// <summary>
        /// Runs in a fixed order: validation, tooltip files, prototype XML file, in-memory
        /// prototypes, glyph sheet, then closing with OK. Any cancelled file dialog returns with
        /// the dialog still open and the earlier steps already saved.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.tbName.Text.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Name box is empty.");
                return; 
            }
            // A picture counts as set only when the slot is known and the preview holds a command.
            if (glyphImageIndex == -1 || selectedIconTableControl.Commands == null || selectedIconTableControl.Commands.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Image for icon not set.");
                return; 
            }
            // Only new non-group commands are checked, because only that path later calls
            // Enum.Parse on this text; the discard keeps just the success flag.
            if (newCommand && !isGroupCommand && !Enum.TryParse(tbPrototypeType.Text, out MELMEREN.Baltie4.IconCode.PrototypeType _))
            {
                System.Windows.Forms.MessageBox.Show("Prototype type is not valid.");
                return;
            }
            // An empty tooltip field only warns: both string files are left unchanged, but the
            // prototype file, memory and glyph sheet are still written.
            if (tbTooltipCz.Text.Length == 0 || tbTooltipEn.Text.Length == 0 || tbTooltipDescriptionCz.Text.Length == 0 || tbTooltipDescriptionEn.Text.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("One of the tooltips or name text boxes is empty.", "Missing tooltip");
            }
            else
            {
                {
                    // Keys are built from tbName with the same pattern OnLoad reads.
                    string tooltipName = "MELMEREN.Baltie4.IconCode." + tbName.Text + ".ToolTip";
                    string tooltipDescriptionName = "MELMEREN.Baltie4.IconCode." + tbName.Text + ".ToolTip.Description";

                    string strings = Application.StartupPath + TooltipsPath + "strings.xml";
                    if (!File.Exists(strings))
                    {
                        System.Windows.Forms.FileDialog fd = new SaveFileDialog();
                        fd.Title = "Choose file with english tooltips (strings.xml).";
                        if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            strings = fd.FileName;
                        }
                        else { return; }
                    }

                    string stringsCz = Application.StartupPath + TooltipsPath + "strings.cs-CZ.xml";
                    if (!File.Exists(stringsCz))
                    {
                        System.Windows.Forms.FileDialog fd = new SaveFileDialog();
                        fd.Title = "Choose file with czech tooltips (strings.cs-CZ.xml).";
                        if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            stringsCz = fd.FileName;
                        }
                        else { return; }
                    }
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(strings);
                    // The two flags record which keys already exist, so only missing entries are
                    // appended after the scan.
                    int numOfGoodNodes = 0;
                    bool nameReset = false;
                    bool descriptionReset = false;
                    XmlNodeList nodeList = doc.GetElementsByTagName("resource");
                    foreach (XmlNode curr in nodeList)
                    {
                        if (curr.Attributes["name"] != null && 
                            curr.Attributes["name"].Value == tooltipName)
                        {
                            XmlNode cData = curr.ChildNodes[0];
                            // An existing entry's CDATA text is replaced in place; an entry
                            // without CDATA still counts as found, so nothing new is added for it.
                            if (cData is XmlCDataSection)
                            {
                                (cData as XmlCDataSection).Value = tbTooltipEn.Text;
                            }
                            nameReset = true;
                            numOfGoodNodes++;
                            if (numOfGoodNodes == 2) { break; }
                        }
                        else if (curr.Attributes["name"] != null && 
                            curr.Attributes["name"].Value == tooltipDescriptionName)
                        {
                            XmlNode cData = curr.ChildNodes[0];
                            if (cData is XmlCDataSection)
                            {
                                (cData as XmlCDataSection).Value = tbTooltipDescriptionEn.Text;
                            }
                            numOfGoodNodes++; descriptionReset = true;
                            if (numOfGoodNodes == 2) { break; }
                        }
                    }
                    // A missing key gets a new resource element with a fixed version attribute and
                    // the text in CDATA, appended to the first translation element; the file needs
                    // at least one such element.
                    if (!nameReset)
                    {
                        XmlElement el = doc.CreateElement("resource");
                        XmlAttribute attNa = doc.CreateAttribute("name");
                        attNa.Value = tooltipName;
                        el.Attributes.Append(attNa);
                        XmlAttribute attVer = doc.CreateAttribute("version");
                        attVer.Value = "0.0.0.0";
                        el.Attributes.Append(attVer);
                        el.AppendChild(doc.CreateCDataSection(tbTooltipEn.Text));
                        doc.GetElementsByTagName("translation")[0].AppendChild(el);
                    }
                    if (!descriptionReset)
                    {
                        XmlElement el = doc.CreateElement("resource");
                        XmlAttribute attNa = doc.CreateAttribute("name");
                        attNa.Value = tooltipDescriptionName;
                        el.Attributes.Append(attNa);
                        XmlAttribute attVer = doc.CreateAttribute("version");
                        attVer.Value = "0.0.0.0";
                        el.Attributes.Append(attVer);
                        el.AppendChild(doc.CreateCDataSection(tbTooltipDescriptionEn.Text));
                        doc.GetElementsByTagName("translation")[0].AppendChild(el);
                    }
                    // The English file is saved before the Czech one is loaded, so a failure on
                    // the Czech side leaves the English changes written.
                    doc.Save(strings);

                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(stringsCz);
                    // Counter and flags are reset so the Czech scan starts from nothing found.
                    numOfGoodNodes = 0; descriptionReset = false; nameReset = false;
                    nodeList = doc.GetElementsByTagName("resource");
                    foreach (XmlNode curr in nodeList)
                    {
                        if (curr.Attributes["name"] != null && curr.Attributes["name"].Value == tooltipName)
                        {
                            XmlNode cData = curr.ChildNodes[0];
                            if (cData is XmlCDataSection)
                            {
                                (cData as XmlCDataSection).Value = tbTooltipCz.Text;
                            }
                            numOfGoodNodes++; nameReset = true;
                            if (numOfGoodNodes == 2) { break; }
                        }
                        else if (curr.Attributes["name"] != null && curr.Attributes["name"].Value == tooltipDescriptionName)
                        {
                            XmlNode cData = curr.ChildNodes[0];
                            if (cData is XmlCDataSection)
                            {
                                (cData as XmlCDataSection).Value = tbTooltipDescriptionCz.Text;
                            }
                            numOfGoodNodes++; descriptionReset = true;
                            if (numOfGoodNodes == 2) { break; }
                        }
                    }
                    if (!nameReset)
                    {
                        XmlElement el = doc.CreateElement("resource");
                        XmlAttribute attNa = doc.CreateAttribute("name");
                        attNa.Value = tooltipName;
                        el.Attributes.Append(attNa);
                        XmlAttribute attVer = doc.CreateAttribute("version");
                        attVer.Value = "0.0.0.0";
                        el.Attributes.Append(attVer);
                        el.AppendChild(doc.CreateCDataSection(tbTooltipCz.Text));
                        doc.GetElementsByTagName("translation")[0].AppendChild(el);
                    }
                    if (!descriptionReset)
                    {
                        XmlElement el = doc.CreateElement("resource");
                        XmlAttribute attNa = doc.CreateAttribute("name");
                        attNa.Value = tooltipDescriptionName;
                        el.Attributes.Append(attNa);
                        XmlAttribute attVer = doc.CreateAttribute("version");
                        attVer.Value = "0.0.0.0";
                        el.Attributes.Append(attVer);
                        el.AppendChild(doc.CreateCDataSection(tbTooltipDescriptionCz.Text));
                        doc.GetElementsByTagName("translation")[0].AppendChild(el);
                    }
                    // Czech file saved with the same structure as the English one.
                    doc.Save(stringsCz);
                }

            }
            // Slot check before anything is written to the prototype file or the glyph sheet.
            if (glyphImageIndex == -1)
            {
                MessageBox.Show("Icon picture not set, can't save.");
                return;
            }
            if (isGroupCommand)
            {
                // Group commands are stored as FakeUnion elements in the same prototype file that
                // holds IconPrototype elements.
                string filePath = Application.StartupPath + IconPrototypesPath;
                if (!System.IO.File.Exists(filePath))
                {
                    System.Windows.Forms.FileDialog fd = new SaveFileDialog();
                    fd.Title = "Choose IconPrototypes.xml file.";
                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        filePath = fd.FileName;
                    }
                    else { return; }
                }
                // Names containing "MoreBaltie" skip the prototype file here and the in-memory
                // registration below; only the tooltips and the picture are saved for them.
                if (!CommnandName.Contains("MoreBaltie"))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(filePath);

                    bool found = false;
                    XmlNodeList nodeList = doc.GetElementsByTagName("FakeUnion");
                    // Names match case-insensitively with the invariant culture, every matching
                    // element is updated, and only attributes that already exist are overwritten.
                    foreach (XmlNode curr in nodeList)
                    {
                        if (curr.Attributes["PrototypeName"] != null
                            && string.Compare(curr.Attributes["PrototypeName"].Value, tbName.Text, true, CultureInfo.InvariantCulture) == 0)
                        {
                            found = true;
                            if (curr.Attributes["CommandNames"] != null)
                            {
                                curr.Attributes["CommandNames"].Value = rtbGroupCommands.Text;
                            }
                            if (curr.Attributes["ImageIndex"] != null)
                            {
                                curr.Attributes["ImageIndex"].Value = GlyphImageIndex.ToString();
                            }
                        }
                    }

                    if (!found)
                    {
                        // A group not found in the file gets a new FakeUnion element appended to
                        // the first FakeUnionPrototypes element.
                        XmlElement fIP = doc.CreateElement("FakeUnion");
                        XmlAttribute attPrototypeName = doc.CreateAttribute("PrototypeName");
                        attPrototypeName.Value = tbName.Text;
                        fIP.Attributes.Append(attPrototypeName);
                        XmlAttribute attImageIndex = doc.CreateAttribute("ImageIndex");
                        attImageIndex.Value = glyphImageIndex.ToString();
                        fIP.Attributes.Append(attImageIndex);
                        XmlAttribute attCommandNames = doc.CreateAttribute("CommandNames");
                        attCommandNames.Value = rtbGroupCommands.Text;
                        fIP.Attributes.Append(attCommandNames);

                        doc.GetElementsByTagName("FakeUnionPrototypes")[0].AppendChild(fIP);
                    }
                    // MaxImageIndex in the file is raised only when the index reaches the runtime
                    // maximum and exceeds the fixed floor of 1015. This branch also updates the runtime value.
                    if(glyphImageIndex >= IconPrototypeManager.MaxImageIndex && glyphImageIndex > 1015)
                    {
                        // The file needs a Prototypes element carrying a MaxImageIndex attribute
                        // for this line to succeed.
                        doc.GetElementsByTagName("Prototypes")[0].Attributes["MaxImageIndex"].Value = glyphImageIndex.ToString();
                        IconPrototypeManager.MaxImageIndex = glyphImageIndex;
                    }
                    doc.Save(filePath);
                }
            }
            else
            {
                string filePath = Application.StartupPath + IconPrototypesPath;
                if (!System.IO.File.Exists(filePath))
                {
                    System.Windows.Forms.FileDialog fd = new SaveFileDialog();
                    fd.Title = "Choose IconPrototypes.xml file.";
                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        filePath = fd.FileName;
                    }
                    else { return; }
                }
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);

                bool foundIconPrototype = false;

                // Existing IconPrototype elements are updated only while the command panel is
                // visible; OnLoad hides it when no prototype matched the name.
                if (pnlCommandEdit.Visible)
                {
                    XmlNodeList nodeList = doc.GetElementsByTagName("IconPrototype");
                    foreach (XmlNode curr in nodeList)
                    {
                        if (curr.Attributes["PrototypeName"] != null && string.Compare(curr.Attributes["PrototypeName"].Value, tbName.Text, true, CultureInfo.InvariantCulture) == 0)
                        {
                            foundIconPrototype = true;
                            // Each attribute is overwritten only when the element already has it;
                            // missing attributes are not added.
                            if (curr.Attributes["ImageIndex"] != null) { curr.Attributes["ImageIndex"].Value = GlyphImageIndex.ToString(); }
                            if (curr.Attributes["MethodCall"] != null) { curr.Attributes["MethodCall"].Value = tbMethodCall.Text; }

                            if (curr.Attributes["DynamicHelp"] != null) { curr.Attributes["DynamicHelp"].Value = tbDynamicHelp.Text; }
                            if (curr.Attributes["ConstraintTemplateCategory"] != null) { curr.Attributes["ConstraintTemplateCategory"].Value = tbCategories.Text; }
                            if (curr.Attributes["ReturnType"] != null) { curr.Attributes["ReturnType"].Value = tbReturnType.Text; }
                            if (curr.Attributes["PrototypeType"] != null) { curr.Attributes["PrototypeType"].Value = tbPrototypeType.Text; }
                        }
                    }
                }
                // A new element is added only for a new command; editing an existing command whose
                // element is missing from the file adds nothing.
                if (!foundIconPrototype && newCommand)
                {
                    XmlElement el = doc.CreateElement("IconPrototype");
                    XmlAttribute att = doc.CreateAttribute("PrototypeName");
                    att.Value = CommnandName;
                    el.Attributes.Append(att);
                    att = doc.CreateAttribute("MethodCall");
                    att.Value = tbMethodCall.Text;
                    el.Attributes.Append(att);
                    att = doc.CreateAttribute("ImageIndex");
                    att.Value = glyphImageIndex.ToString();
                    el.Attributes.Append(att);

                    att = doc.CreateAttribute("PrototypeType");
                    att.Value = tbPrototypeType.Text;
                    el.Attributes.Append(att);
                    att = doc.CreateAttribute("DynamicHelp");
                    att.Value = tbDynamicHelp.Text;
                    el.Attributes.Append(att);
                    att = doc.CreateAttribute("ConstraintTemplateCategory");
                    att.Value = tbCategories.Text;
                    el.Attributes.Append(att);
                    att = doc.CreateAttribute("ReturnType");
                    att.Value = tbReturnType.Text;
                    el.Attributes.Append(att);

                    // The text box contents are stored exactly as typed and appended to the first
                    // IconPrototypes element.
                    doc.GetElementsByTagName("IconPrototypes")[0].AppendChild(el);
                }
                // In this branch the floor is 1010 and only the file's attribute changes;
                // IconPrototypeManager.MaxImageIndex is left as it is.
                if (glyphImageIndex >= IconPrototypeManager.MaxImageIndex && glyphImageIndex > 1010)
                {
                    doc.GetElementsByTagName("Prototypes")[0].Attributes["MaxImageIndex"].Value = glyphImageIndex.ToString();
                }
                doc.Save(filePath);
            }
            // Save data in the IconPrototypeManager
            {
                // Only new commands are registered in memory; for an edited command only the files
                // change.
                if (newCommand)
                {
                    if (isGroupCommand)
                    {
                        if (!CommnandName.Contains("MoreBaltie"))
                        {
                            IconPrototypeManager.FakeUnionPrototype prot = new IconPrototypeManager.FakeUnionPrototype();
                            prot.ImageIndex = glyphImageIndex;
                            prot.PrototypeName = CommnandName;
                            // ToolTip holds only the key prefix plus the name, without the
                            // ".ToolTip" suffix used in the string files.
                            prot.ToolTip = "MELMEREN.Baltie4.IconCode." + CommnandName;

                            prot.Commands = rtbGroupCommands.Text;

                            // Registration is skipped when a prototype of that name already
                            // exists, so pressing OK again does not add a duplicate.
                            if (IconPrototypeManager.GetFakeUnionPrototype(CommnandName) == null)
                            {
                                IconPrototypeManager.AddFakeUnionPrototype(prot);
                            }
                        }
                    }
                    else
                    {
                        IconPrototypeManager.IconPrototype prot = new IconPrototypeManager.IconPrototype();
                        prot.ImageIndex = glyphImageIndex;
                        prot.PrototypeName = CommnandName;
                        // Enum.Parse throws if the text is not exactly a PrototypeType member
                        // name, so btnOK checks the text before any file is saved.
                        prot.PrototypeType = (MELMEREN.Baltie4.IconCode.PrototypeType)Enum.Parse(typeof(MELMEREN.Baltie4.IconCode.PrototypeType), tbPrototypeType.Text);

                        prot.ReturnType = tbReturnType.Text;
                        prot.ToolTip = "MELMEREN.Baltie4.IconCode." + CommnandName;
                        prot.MethodCall = tbMethodCall.Text;
                        prot.DynamicHelp = tbDynamicHelp.Text;
                        // Split on ';' as OnLoad joins it; an empty box gives a one-element array
                        // holding an empty string.
                        prot.ConstraintTemplateCategory = tbCategories.Text.Split(';');

                        if (IconPrototypeManager.GetIconPrototype(CommnandName) == null)
                            IconPrototypeManager.AddIconPrototype(prot);
                    }
                }
            }

            // Save image as file.
            string glyphsFilePath = Application.StartupPath + StandartGlyphsPath;
            // OpenFileDialog is used here because the sheet must already exist; its contents are
            // read before being saved over.
            if (!System.IO.File.Exists(glyphsFilePath))
            {
                System.Windows.Forms.FileDialog fd = new OpenFileDialog();
                fd.Title = "Choose file StandartGlyphs.png";
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    glyphsFilePath = fd.FileName;
                }
                else { return; }
            }
            {
                // The image list's cell size defines the grid of the sheet.
                Size cellSize = GraphicsTheme.ImageList.ImageSize;

                string tempFile = Application.StartupPath + TempStandartGlyphsPath;
                // The old copy is deleted first because File.Copy without overwrite throws when
                // the target exists.
                if (System.IO.File.Exists(tempFile)) { System.IO.File.Delete(tempFile); }
                try { System.IO.File.Copy(glyphsFilePath, tempFile); }
                catch (Exception)
                {
                    // If the copy beside the sheet fails, the copy is made in the user's Personal
                    // folder instead.
                    tempFile = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\StandartGlyphs.png";
                    if (System.IO.File.Exists(tempFile)) { System.IO.File.Delete(tempFile); }
                    System.IO.File.Copy(glyphsFilePath, tempFile);
                }

                Bitmap image = (Bitmap)Bitmap.FromFile(tempFile);
                // Slot to pixel position: a 320 px wide sheet with 32 x 32 cells holds 10 per row,
                // so index 23 lands at x = (23 % 10) * 32 = 96 and y = (23 / 10) * 32 = 64.
                int numOfImagesInLine = image.Width / cellSize.Width;
                int x = (glyphImageIndex % numOfImagesInLine) * cellSize.Width;
                int y = (glyphImageIndex / numOfImagesInLine) * cellSize.Height;

                Bitmap im = GraphicsTheme.ImageList.Images[glyphImageIndex];

                using (Graphics g = Graphics.FromImage(image))
                {
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    // SourceCopy replaces the cell's pixels, alpha included, instead of blending
                    // the new picture over the old one.
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.DrawImage(im, x, y, cellSize.Width, cellSize.Height);
                }
                try
                {
                    // On success the bitmap is disposed and the copy deleted; on failure the user
                    // may save the sheet elsewhere, and the copy is kept.
                    image.Save(glyphsFilePath);
                    image.Dispose();
                    File.Delete(tempFile);
                }
                catch (Exception)
                {
                    System.Windows.Forms.FileDialog fd = new SaveFileDialog();
                    fd.Title = "Error occured, save picture StandartGlyphs.png somewhere else.";
                    fd.FileName = "StandartGlyphs.png";
                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        image.Save(fd.FileName);
                    }
                }
            }
            // The dialog result is set only after every step has finished.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        
        /// <summary>
        /// Puts the OnLoad picture back into its slot; for a new command there is no backup, so a
        /// picture set through SetIconPicture stays in the image list and the raised MaxImageIndex
        /// stays too.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (backupGlyphImage != null && this.glyphImageIndex != -1)
            {
                GraphicsTheme.ImageList.Images[this.glyphImageIndex] = backupGlyphImage;
            }
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Exports the current picture: the slot is drawn into a blank cell-sized bitmap and
        /// written to a file the user picks; with no slot yet the file holds the blank bitmap.
        /// </summary>
        private void btnLoadIconPicture_Click(object sender, EventArgs e)
        {
            Bitmap image;
            
            ImageListEx imageListEx = GraphicsTheme.ImageList;
            {
                Size size = imageListEx.ImageSize;
                image = new Bitmap(size.Width, imageListEx.ImageSize.Height);
            }

            if (glyphImageIndex != -1)
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    GraphicsTheme.ImageList.Draw(g, 0, 0, glyphImageIndex);
                }
            }

            SaveFileDialog sd = new SaveFileDialog();
            sd.DefaultExt = "*.png";
            sd.Filter = "PNG files (*.png)|*.png|All files|*.*";
            sd.Title = "Choose, where to save icon picture";
            // The suggested name comes from the command name, e.g. "Jump" suggests "Jump.png".
            sd.FileName = tbName.Text + ".png";
            if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                image.Save(sd.FileName);
            }
        }

        /// <summary>
        /// Imports a picture: the user picks a file, which SetIconPicture checks and installs.
        /// </summary>
        private void btnSaveIconPicture_Click(object sender, EventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.DefaultExt = "*.png";
            op.Filter = "PNG files (*.png)|*.png|All files|*.*";
            op.Title = "Choose icon picture";
            op.FileName = tbName.Text + ".png";
            string path;
            if (op.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = op.FileName;
            }
            else { return; }
            SetIconPicture(path);
        }
        /// <summary>
        /// Loads the picture, requires it to match the image list's cell size exactly, stores it in
        /// the slot and rebuilds the preview with a temporary prototype so btnOK's preview check
        /// passes.
        /// </summary>
        private void SetIconPicture(string path)
        {
            Bitmap image = (Bitmap)Bitmap.FromFile(path);
            Size imageSize = GraphicsTheme.ImageList.ImageSize;
            // A wrong size only shows a message; the slot, the preview and glyphImageIndex are
            // left unchanged.
            if (image.Width != imageSize.Width || image.Height != imageSize.Height)
            {
                MessageBox.Show("Image size must be " + imageSize.Width.ToString() + " x " + imageSize.Height.ToString() + " px.");
                return;
            }
            if (glyphImageIndex == -1)
            {
                // Only the first picture of a new command reserves a slot, by pre-incrementing the
                // shared maximum: if MaxImageIndex is 1020, this command gets 1021 and the maximum
                // becomes 1021. Later pictures reuse that slot.
                glyphImageIndex = ++IconPrototypeManager.MaxImageIndex;
            }
            // The Bitmap loaded by FromFile is kept in the image list, so its source file can stay
            // locked while it is in use.
            GraphicsTheme.ImageList.Images[glyphImageIndex] = image;
            if (isGroupCommand)
            {
                IconPrototypeManager.FakeUnionPrototype prot = new IconPrototypeManager.FakeUnionPrototype();
                prot.ImageIndex = glyphImageIndex;
                prot.PrototypeName = CommnandName;
                prot.ToolTip = "MELMEREN.Baltie4.IconCode." + CommnandName;
                prot.Commands = rtbGroupCommands.Text;

                // The temporary prototype is only for the preview and is not registered with
                // IconPrototypeManager; btnOK does that for new commands.
                selectedIconTableControl.InitializeCells(new IconCommand[] { new FakeUnionPrototypeCommand(prot) });
            }
            else
            {
                IconPrototypeManager.IconPrototype prot = new IconPrototypeManager.IconPrototype();
                prot.ImageIndex = glyphImageIndex;
                prot.PrototypeName = CommnandName;
                prot.ToolTip = "MELMEREN.Baltie4.IconCode." + CommnandName;

                selectedIconTableControl.InitializeCells(new IconCommand[] { new PrototypeCommand(prot) });
            }
        }

        /// <summary>
        /// Writes the current picture to a temporary PNG named after the command ("newCmd" when the
        /// name is empty), opens it in an external editor, waits for it to exit, reads it back
        /// through SetIconPicture and deletes it.
        /// </summary>
        private void btnEditIconPicture_Click(object sender, EventArgs e)
        {
            Bitmap image;

            ImageListEx imageListEx = GraphicsTheme.ImageList;
            {
                Size size = imageListEx.ImageSize;
                image = new Bitmap(size.Width, imageListEx.ImageSize.Height);
            }

            if (glyphImageIndex != -1)
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    GraphicsTheme.ImageList.Draw(g, 0, 0, glyphImageIndex);
                }
            }

            string fileName = Path.GetTempPath() + (CommnandName.Length == 0 ? "newCmd" : CommnandName);
            bool wasOpeningSuccessful = false;
            // Up to 10 attempts: when an old file of the same name cannot be deleted, an
            // underscore is appended and the new name tried, e.g. a locked "Jump.png" leads to
            // "Jump_.png".
            for (int i = 0; !wasOpeningSuccessful && i < 10; i++)
            {
                wasOpeningSuccessful = true;
                if (File.Exists(fileName + ".png"))
                {
                    try { File.Delete(fileName + ".png"); }
                    catch (Exception) { wasOpeningSuccessful = false; fileName += "_"; }
                }
            }
            if (!wasOpeningSuccessful)
            {
                MessageBox.Show("Error occured, can't edit picture.");
                return;
            }
            fileName += ".png";
            image.Save(fileName);
            image.Dispose();

            bool imageSaved = false;
            Process p = null;
            try
            {
                // The path is quoted so spaces keep it one argument; if the first editor cannot
                // start, its error is shown and a second editor is tried.
                p = Process.Start("gimp-2.6.exe", "\"" + fileName + "\"");
                imageSaved = true;
            }
            catch (Exception gimpE)
            {
                MessageBox.Show(gimpE.ToString(), "Can't edit file int gimp, opening paint");
                try
                {
                    p = Process.Start("mspaint", "\"" + fileName + "\"");
                    imageSaved = true;
                }
                catch (Exception paintE)
                {
                    MessageBox.Show(paintE.ToString(), "Can't edit file");
                }
            }
            if (p != null)
            {
                // Blocks the form until the editor exits, so the picture is read back only after
                // the user has finished.
                p.WaitForExit();
            }
            // Set only when an editor started; the file is read back even if the user changed
            // nothing.
            if (imageSaved)
            {
                SetIconPicture(fileName);
            }
            try
            {
                // A failed delete is ignored and the file stays in the temp folder.
                File.Delete(fileName);
            }
            catch (Exception)
            { }
        }
    }
}
