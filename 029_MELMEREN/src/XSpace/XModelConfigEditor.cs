/*
 * A WinForms control that edits a model configuration's position, rotation and per-axis alignment
 * against a reference configuration. Both configurations pass through ConvertToUnits when
 * assigned, so the fields show positions in meters and rotations in degrees. Every text box or
 * combo box change is parsed and written straight back into editedConfig. The widget is painted
 * gray when its value equals the one in defaultConfig and black otherwise. Both property setters
 * end with UpdateFields, which recolors every widget against the current defaultConfig.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.DirectX;
using RENSANIA;

namespace MELMEREN.XSpace
{
    public class XModelConfigEditor : UserControl
    {
        /// <summary>
        /// Horizontal offset of the first widget column; every other column position is derived
        /// from it.
        /// </summary>
        private const int PreviewWidth = 200;

        #region Widgets

        /// <summary>
        /// One widget of each kind per axis; the X row sits at y = 0, the Y row at 24 and the Z row
        /// at 48.
        /// </summary>
        private ComboBox cbAlignX = new ComboBox(), cbAlignY = new ComboBox(),
                         cbAlignZ = new ComboBox();
        private TextBox tbPosX = new TextBox(),    tbPosY = new TextBox(),
                        tbPosZ = new TextBox();
        private TextBox tbRotX = new TextBox(),    tbRotY = new TextBox(),
                        tbRotZ = new TextBox();
        private Label lblX = new Label(),          lblY = new Label(),
                      lblZ = new Label();
        private Label lblXUnit = new Label(),      lblYUnit = new Label(),
                      lblZUnit = new Label();
        private Label lblXDegree = new Label(),    lblYDegree = new Label(),
                      lblZDegree = new Label();

        #endregion

        /// <summary>
        /// defaultConfig is the reference that decides gray versus black; editedConfig holds the
        /// values the handlers write into and EditedConfig returns.
        /// </summary>
        private XModelConfig defaultConfig, editedConfig;

        /// <summary>
        /// Parses with the current UI culture using NumberStyles.Float, which allows no group
        /// separators, then retries with the invariant culture. For example, in a culture whose
        /// decimal separator is a comma, "1.5" fails the first parse and the second reads it as
        /// 1.5. Empty or unparseable text returns false with result 0.
        /// </summary>
        private static bool ConvertToSingle(string s, out float result)
        {
            try
            {
                result = Single.Parse(s, NumberStyles.Float, CultureInfo.CurrentUICulture);
                return true;
            }
            catch (InvalidCastException) {}
            catch (OverflowException) {}
            catch (ArgumentException) {}
            catch (FormatException) {}

            // The invariant parse uses the default style, which also allows thousands separators,
            // so "1,000" is read as 1000 when the first parse fails.
            try
            {
                result = Single.Parse(s, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException) { result = 0; return false;}
            catch (OverflowException) { result = 0; return false;}
            catch (ArgumentException) { result = 0; return false;}
            catch (FormatException) { result = 0; return false;}

            return true;
        }

        /// <summary>
        /// Normalizes units on the given config and returns it: rotation becomes degrees, and scale
        /// and position become meters. Radian rotations are multiplied by 57.29578 (180/π), so π/2
        /// becomes 90. Any rotation unit other than Radian or Degree throws NotSupportedException.
        /// </summary>
        private static XModelConfig ConvertToUnits(XModelConfig config)
        {
            switch (config.RotationUnit)
            {
            case XModelConfig.AngleUnit.Radian:
                config.Rotation *= 57.29578f;
                break;

            case XModelConfig.AngleUnit.Degree:
                break;

            default:
                throw new NotSupportedException();
            }

            config.RotationUnit = XModelConfig.AngleUnit.Degree;
            // Only Centimeter is rescaled, so 250 cm becomes 2.5 m; any other unit is relabeled
            // Meter with its numbers unchanged.
            if (config.ScaleUnit == XModelConfig.VectorUnit.Centimeter)
                config.Scale *= 0.01f;
            config.ScaleUnit = XModelConfig.VectorUnit.Meter;
            if (config.PositionUnit == XModelConfig.VectorUnit.Centimeter)
                config.Position *= 0.01f;
            config.PositionUnit = XModelConfig.VectorUnit.Meter;
            return config;
        }

        public XModelConfigEditor()
        {
            // The item order None, Min, Max, Center is the index order 0 to 3 that EditedConfig
            // and the UpdateFieldAlign methods map to alignment bits, so it has to change together
            // with them.
            object[] alignValues = {
                AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XModelConfigEditor.Align.None"),
                AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XModelConfigEditor.Align.Min"),
                AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XModelConfigEditor.Align.Max"),
                AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XModelConfigEditor.Align.Center") };

            // Layout is suspended while the widgets are configured and added, then resumed once
            // after the last Controls.Add.
            SuspendLayout();

            // --- Define widgets ---

            cbAlignX.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Every widget is anchored top and right, so when the control is widened they all move
            // right together and only the space left of PreviewWidth grows.
            cbAlignX.DropDownStyle = ComboBoxStyle.DropDownList;
            cbAlignX.Location = new Point(PreviewWidth, 0);
            cbAlignX.Size = new Size(55, 20);
            cbAlignX.Items.AddRange(alignValues);
            cbAlignX.SelectedIndexChanged += new EventHandler(cbAlignX_SelectedIndexChanged);

            cbAlignY.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cbAlignY.DropDownStyle = ComboBoxStyle.DropDownList;
            cbAlignY.Location = new Point(PreviewWidth, 24);
            cbAlignY.Size = new Size(55, 20);
            cbAlignY.Items.AddRange(alignValues);
            cbAlignY.SelectedIndexChanged += new EventHandler(cbAlignY_SelectedIndexChanged);

            cbAlignZ.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cbAlignZ.DropDownStyle = ComboBoxStyle.DropDownList;
            cbAlignZ.Location = new Point(PreviewWidth, 48);
            cbAlignZ.Size = new Size(55, 20);
            cbAlignZ.Items.AddRange(alignValues);
            cbAlignZ.SelectedIndexChanged += new EventHandler(cbAlignZ_SelectedIndexChanged);

            tbPosX.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // The columns run left to right: align combo at 200 (55 wide), axis label at 255 (16),
            // position box at 271 (40), unit label at 311 (24), rotation box at 335 (40) and
            // degree label at 375 (16), ending at 391, the client width set below.
            tbPosX.Location = new Point(PreviewWidth + 55 + 16, 0);
            tbPosX.Size = new Size(40, 20);
            tbPosX.TextChanged += new EventHandler(tbPosX_TextChanged);

            tbPosY.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbPosY.Location = new Point(tbPosX.Location.X, 24);
            tbPosY.Size = new Size(40, 20);
            tbPosY.TextChanged += new EventHandler(tbPosY_TextChanged);

            tbPosZ.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbPosZ.Location = new Point(tbPosX.Location.X, 48);
            tbPosZ.Size = new Size(40, 20);
            tbPosZ.TextChanged += new EventHandler(tbPosZ_TextChanged);

            tbRotX.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // The rotation column starts 24 pixels past the end of the position box, leaving room
            // for the unit label.
            tbRotX.Location = new Point(tbPosX.Location.X + 40 + 24, 0);
            tbRotX.Size = new Size(40, 20);
            tbRotX.TextChanged += new EventHandler(tbRotX_TextChanged);

            tbRotY.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbRotY.Location = new Point(tbRotX.Location.X, 24);
            tbRotY.Size = new Size(40, 20);
            tbRotY.TextChanged += new EventHandler(tbRotY_TextChanged);

            tbRotZ.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tbRotZ.Location = new Point(tbRotX.Location.X, 48);
            tbRotZ.Size = new Size(40, 20);
            tbRotZ.TextChanged += new EventHandler(tbRotZ_TextChanged);

            lblX.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblX.AutoSize = false;
            lblX.TextAlign = ContentAlignment.MiddleRight;
            // Axis labels fill the 16-pixel gap between the combo box and the position box.
            lblX.Location = new Point(tbPosX.Location.X - 16, 0);
            lblX.Size = new Size(16, 20);
            lblX.Text = "X:";

            lblY.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblY.AutoSize = false;
            lblY.TextAlign = ContentAlignment.MiddleRight;
            lblY.Location = new Point(lblX.Location.X, 24);
            lblY.Size = new Size(16, 20);
            lblY.Text = "Y:";

            lblZ.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblZ.AutoSize = false;
            lblZ.TextAlign = ContentAlignment.MiddleRight;
            lblZ.Location = new Point(lblX.Location.X, 48);
            lblZ.Size = new Size(16, 20);
            lblZ.Text = "Z:";

            lblXUnit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblXUnit.AutoSize = false;
            lblXUnit.TextAlign = ContentAlignment.MiddleLeft;
            lblXUnit.Location = new Point(tbPosX.Location.X + 40, 0);
            lblXUnit.Size = new Size(24, 20);
            lblXUnit.Text = "m,";

            lblYUnit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblYUnit.AutoSize = false;
            lblYUnit.TextAlign = ContentAlignment.MiddleLeft;
            lblYUnit.Location = new Point(lblXUnit.Location.X, 24);
            lblYUnit.Size = new Size(24, 20);
            lblYUnit.Text = "m,";

            lblZUnit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblZUnit.AutoSize = false;
            lblZUnit.TextAlign = ContentAlignment.MiddleLeft;
            lblZUnit.Location = new Point(lblXUnit.Location.X, 48);
            lblZUnit.Size = new Size(24, 20);
            lblZUnit.Text = "m,";

            lblXDegree.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblXDegree.AutoSize = false;
            lblXDegree.TextAlign = ContentAlignment.MiddleLeft;
            lblXDegree.Location = new Point(tbRotX.Location.X + 40, 0);
            lblXDegree.Size = new Size(16, 20);
            lblXDegree.Text = "°";

            lblYDegree.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblYDegree.AutoSize = false;
            lblYDegree.TextAlign = ContentAlignment.MiddleLeft;
            lblYDegree.Location = new Point(lblXDegree.Location.X, 24);
            lblYDegree.Size = new Size(16, 20);
            lblYDegree.Text = "°";

            lblZDegree.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblZDegree.AutoSize = false;
            lblZDegree.TextAlign = ContentAlignment.MiddleLeft;
            lblZDegree.Location = new Point(lblXDegree.Location.X, 48);
            lblZDegree.Size = new Size(16, 20);
            lblZDegree.Text = "°";

            // --- Place widgets ---

            ClientSize = new Size(391, 70);

            Controls.Add(cbAlignX);
            Controls.Add(lblX);
            Controls.Add(tbPosX);
            Controls.Add(lblXUnit);
            Controls.Add(tbRotX);
            Controls.Add(lblXDegree);

            Controls.Add(cbAlignY);
            Controls.Add(lblY);
            Controls.Add(tbPosY);
            Controls.Add(lblYUnit);
            Controls.Add(tbRotY);
            Controls.Add(lblYDegree);

            Controls.Add(cbAlignZ);
            Controls.Add(lblZ);
            Controls.Add(tbPosZ);
            Controls.Add(lblZUnit);
            Controls.Add(tbRotZ);
            Controls.Add(lblZDegree);

            ResumeLayout();

            // --- Apply configuration ---

            UpdateFields();
        }

        /// <summary>
        /// Hidden from property grids; the value is set from code.
        /// </summary>
        [Browsable(false)]
        public XModelConfig DefaultConfig
        {
            get {return defaultConfig;}
            set
            {
                // Only the reference changes; editedConfig and the widget texts stay as they are
                // and are just recolored.
                defaultConfig = ConvertToUnits(value);

                UpdateFields();
            }
        }

        [Browsable(false)]
        public XModelConfig EditedConfig
        {
            get {return editedConfig;}
            set
            {
                // editedConfig is replaced before the widgets are filled, because each Text or
                // SelectedIndex assignment that changes a widget fires a handler that writes the
                // parsed value back into editedConfig.
                editedConfig = ConvertToUnits(value);

                // Values are formatted with the current UI culture, the culture ConvertToSingle
                // tries first when the handlers read them back.
                tbPosX.Text = editedConfig.Position.X.ToString(CultureInfo.CurrentUICulture);
                tbPosY.Text = editedConfig.Position.Y.ToString(CultureInfo.CurrentUICulture);
                tbPosZ.Text = editedConfig.Position.Z.ToString(CultureInfo.CurrentUICulture);

                tbRotX.Text = editedConfig.Rotation.X.ToString(CultureInfo.CurrentUICulture);
                tbRotY.Text = editedConfig.Rotation.Y.ToString(CultureInfo.CurrentUICulture);
                tbRotZ.Text = editedConfig.Rotation.Z.ToString(CultureInfo.CurrentUICulture);

                // XCenter is used as the mask for the X alignment bits. After masking, XMax
                // selects item 2, XMin item 1, no bits item 0, and any other pattern item 3.
                XRelativePoint alignX = editedConfig.AlignPoint & XRelativePoint.XCenter;
                cbAlignX.SelectedIndex = (alignX == XRelativePoint.XMax) ? 2 :
                                                 (alignX == XRelativePoint.XMin) ? 1 :
                                                               (alignX == 0) ? 0 : 3;

                XRelativePoint alignY = editedConfig.AlignPoint & XRelativePoint.YCenter;
                cbAlignY.SelectedIndex = (alignY == XRelativePoint.YMax) ? 2 :
                                                 (alignY == XRelativePoint.YMin) ? 1 :
                                                               (alignY == 0) ? 0 : 3;

                XRelativePoint alignZ = editedConfig.AlignPoint & XRelativePoint.ZCenter;
                cbAlignZ.SelectedIndex = (alignZ == XRelativePoint.ZMax) ? 2 :
                                                 (alignZ == XRelativePoint.ZMin) ? 1 :
                                                               (alignZ == 0) ? 0 : 3;

                // Recolors all widgets, including those whose handlers did not fire because their
                // value was unchanged.
                UpdateFields();
            }
        }

        // -------------------- Methods ------------------

        private void UpdateFields()
        {
            // Recolors only; the values returned by UpdateFieldColor and the UpdateFieldAlign
            // methods are discarded, so editedConfig is not touched here.
            UpdateFieldColor(tbPosX, defaultConfig.Position.X);
            UpdateFieldColor(tbPosY, defaultConfig.Position.Y);
            UpdateFieldColor(tbPosZ, defaultConfig.Position.Z);

            UpdateFieldColor(tbRotX, defaultConfig.Rotation.X);
            UpdateFieldColor(tbRotY, defaultConfig.Rotation.Y);
            UpdateFieldColor(tbRotZ, defaultConfig.Rotation.Z);

            UpdateFieldAlignX();
            UpdateFieldAlignY();
            UpdateFieldAlignZ();
        }

        // ---------------------------------------------------------------

        // -------------------- Handlers ------------------

        private void tbPosX_TextChanged(object sender, EventArgs e)
        {
            // Every edit reparses the box; text that does not parse stores 0 in editedConfig.
            editedConfig.position.X = UpdateFieldColor(tbPosX, defaultConfig.Position.X);
        }

        private void tbPosY_TextChanged(object sender, EventArgs e)
        {
            editedConfig.position.Y = UpdateFieldColor(tbPosY, defaultConfig.Position.Y);
        }

        private void tbPosZ_TextChanged(object sender, EventArgs e)
        {
            editedConfig.position.Z = UpdateFieldColor(tbPosZ, defaultConfig.Position.Z);
        }

        /// <summary>
        /// Rotations are kept in degrees here, the unit ConvertToUnits gives editedConfig.
        /// </summary>
        private void tbRotX_TextChanged(object sender, EventArgs e)
        {
            editedConfig.rotation.X = UpdateFieldColor(tbRotX, defaultConfig.Rotation.X);
        }

        private void tbRotY_TextChanged(object sender, EventArgs e)
        {
            editedConfig.rotation.Y = UpdateFieldColor(tbRotY, defaultConfig.Rotation.Y);
        }

        private void tbRotZ_TextChanged(object sender, EventArgs e)
        {
            editedConfig.rotation.Z = UpdateFieldColor(tbRotZ, defaultConfig.Rotation.Z);
        }

        private void cbAlignX_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears the X bits, then ORs in the bits for the selected item, leaving the Y and Z
            // bits untouched; choosing Max, for example, gives (AlignPoint & ~XCenter) | XMax.
            editedConfig.AlignPoint = (editedConfig.AlignPoint &
                                       ~XRelativePoint.XCenter) |
                                      UpdateFieldAlignX();
        }

        private void cbAlignY_SelectedIndexChanged(object sender, EventArgs e)
        {
            editedConfig.AlignPoint = (editedConfig.AlignPoint &
                                       ~XRelativePoint.YCenter) |
                                      UpdateFieldAlignY();
        }

        private void cbAlignZ_SelectedIndexChanged(object sender, EventArgs e)
        {
            editedConfig.AlignPoint = (editedConfig.AlignPoint &
                                       ~XRelativePoint.ZCenter) |
                                      UpdateFieldAlignZ();
        }

        // ---------------------------------------------------------------

        private float UpdateFieldColor(TextBox tb, float defValue)
        {
            float result;

            // Gray only when the text parses and equals the default exactly; unparseable text
            // returns 0 and shows black, even when the default is 0.
            if (!ConvertToSingle(tb.Text, out result) || result != defValue)
                tb.ForeColor = Color.Black;
            else
                tb.ForeColor = Color.Gray;

            return result;
        }

        private XRelativePoint UpdateFieldAlignX()
        {
            XRelativePoint result;

            switch(cbAlignX.SelectedIndex)
            {
            // Item 0 means no X alignment bits.
            case 0: result = 0; break;
            case 1: result = XRelativePoint.XMin; break;
            case 2: result = XRelativePoint.XMax; break;
            case 3: result = XRelativePoint.XCenter; break;
            // Reached when no item is selected (index -1): the default's X bits are used, so the
            // combo shows gray and the handler keeps the default alignment.
            default:
                result = defaultConfig.AlignPoint & XRelativePoint.XCenter; break;
            }

            // Gray marks an alignment equal to the default's X bits; black marks a difference.
            if (result != (defaultConfig.AlignPoint & XRelativePoint.XCenter))
                cbAlignX.ForeColor = Color.Black;
            else
                cbAlignX.ForeColor = Color.Gray;

            return result;
        }

        /// <summary>
        /// Same mapping as UpdateFieldAlignX, using the Y bits with YCenter as the mask.
        /// </summary>
        private XRelativePoint UpdateFieldAlignY()
        {
            XRelativePoint result;

            switch(cbAlignY.SelectedIndex)
            {
            case 0: result = 0; break;
            case 1: result = XRelativePoint.YMin; break;
            case 2: result = XRelativePoint.YMax; break;
            case 3: result = XRelativePoint.YCenter; break;
            default:
                result = defaultConfig.AlignPoint & XRelativePoint.YCenter; break;
            }

            if (result != (defaultConfig.AlignPoint & XRelativePoint.YCenter))
                cbAlignY.ForeColor = Color.Black;
            else
                cbAlignY.ForeColor = Color.Gray;

            return result;
        }

        /// <summary>
        /// Same mapping as UpdateFieldAlignX, using the Z bits with ZCenter as the mask.
        /// </summary>
        private XRelativePoint UpdateFieldAlignZ()
        {
            XRelativePoint result;

            switch(cbAlignZ.SelectedIndex)
            {
            case 0: result = 0; break;
            case 1: result = XRelativePoint.ZMin; break;
            case 2: result = XRelativePoint.ZMax; break;
            case 3: result = XRelativePoint.ZCenter; break;
            default:
                result = defaultConfig.AlignPoint & XRelativePoint.ZCenter; break;
            }

            if (result != (defaultConfig.AlignPoint & XRelativePoint.ZCenter))
                cbAlignZ.ForeColor = Color.Black;
            else
                cbAlignZ.ForeColor = Color.Gray;

            return result;
        }
        // -------------------------------------------------------------------
    }
}
