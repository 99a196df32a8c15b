namespace MELMEREN.Baltie4.Editor
{
    partial class EditCommandForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pnlSelectedIcon = new System.Windows.Forms.Panel();
            this.lblName = new System.Windows.Forms.Label();
            this.lblTooltipEn = new System.Windows.Forms.Label();
            this.lblTooltipDescriptionEn = new System.Windows.Forms.Label();
            this.rtbGroupCommands = new System.Windows.Forms.RichTextBox();
            this.lblGroupCommands = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tbTooltipEn = new System.Windows.Forms.TextBox();
            this.tbTooltipDescriptionEn = new System.Windows.Forms.TextBox();
            this.pnlGroupEdit = new System.Windows.Forms.Panel();
            this.pnlCommandEdit = new System.Windows.Forms.Panel();
            this.lblPrototypeTypeDesc = new System.Windows.Forms.Label();
            this.lblReturnTypeDesc = new System.Windows.Forms.Label();
            this.lblCategoriesDesc = new System.Windows.Forms.Label();
            this.lblDynamicHelpDesc = new System.Windows.Forms.Label();
            this.lblMethodCallDesc = new System.Windows.Forms.Label();
            this.lblPrototypeType = new System.Windows.Forms.Label();
            this.lblReturnType = new System.Windows.Forms.Label();
            this.tbPrototypeType = new System.Windows.Forms.TextBox();
            this.tbReturnType = new System.Windows.Forms.TextBox();
            this.lblCategories = new System.Windows.Forms.Label();
            this.tbCategories = new System.Windows.Forms.TextBox();
            this.lblDynamicHelp = new System.Windows.Forms.Label();
            this.tbDynamicHelp = new System.Windows.Forms.TextBox();
            this.lblMethodCall = new System.Windows.Forms.Label();
            this.tbMethodCall = new System.Windows.Forms.TextBox();
            this.lblTooltipCz = new System.Windows.Forms.Label();
            this.lblTooltipDescriptionCz = new System.Windows.Forms.Label();
            this.tbTooltipCz = new System.Windows.Forms.TextBox();
            this.tbTooltipDescriptionCz = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnLoadIconPicture = new System.Windows.Forms.Button();
            this.btnSaveIconPicture = new System.Windows.Forms.Button();
            this.btnEditIconPicture = new System.Windows.Forms.Button();
            this.pnlGroupEdit.SuspendLayout();
            this.pnlCommandEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSelectedIcon
            // 
            this.pnlSelectedIcon.Location = new System.Drawing.Point(12, 12);
            this.pnlSelectedIcon.Name = "pnlSelectedIcon";
            this.pnlSelectedIcon.Size = new System.Drawing.Size(45, 34);
            this.pnlSelectedIcon.TabIndex = 0;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(14, 57);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(86, 13);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "Command name:";
            // 
            // lblTooltipEn
            // 
            this.lblTooltipEn.AutoSize = true;
            this.lblTooltipEn.Location = new System.Drawing.Point(14, 83);
            this.lblTooltipEn.Name = "lblTooltipEn";
            this.lblTooltipEn.Size = new System.Drawing.Size(85, 13);
            this.lblTooltipEn.TabIndex = 1;
            this.lblTooltipEn.Text = "Tooltip (English):";
            // 
            // lblTooltipDescriptionEn
            // 
            this.lblTooltipDescriptionEn.AutoSize = true;
            this.lblTooltipDescriptionEn.Location = new System.Drawing.Point(14, 109);
            this.lblTooltipDescriptionEn.Name = "lblTooltipDescriptionEn";
            this.lblTooltipDescriptionEn.Size = new System.Drawing.Size(106, 13);
            this.lblTooltipDescriptionEn.TabIndex = 1;
            this.lblTooltipDescriptionEn.Text = "Description (English):";
            // 
            // rtbGroupCommands
            // 
            this.rtbGroupCommands.Location = new System.Drawing.Point(4, 16);
            this.rtbGroupCommands.Name = "rtbGroupCommands";
            this.rtbGroupCommands.Size = new System.Drawing.Size(265, 236);
            this.rtbGroupCommands.TabIndex = 2;
            this.rtbGroupCommands.Text = "";
            // 
            // lblGroupCommands
            // 
            this.lblGroupCommands.AutoSize = true;
            this.lblGroupCommands.Location = new System.Drawing.Point(4, 0);
            this.lblGroupCommands.Name = "lblGroupCommands";
            this.lblGroupCommands.Size = new System.Drawing.Size(93, 13);
            this.lblGroupCommands.TabIndex = 1;
            this.lblGroupCommands.Text = "Group commands:";
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(126, 54);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(379, 20);
            this.tbName.TabIndex = 3;
            // 
            // tbTooltipEn
            // 
            this.tbTooltipEn.Location = new System.Drawing.Point(126, 80);
            this.tbTooltipEn.Name = "tbTooltipEn";
            this.tbTooltipEn.Size = new System.Drawing.Size(379, 20);
            this.tbTooltipEn.TabIndex = 3;
            // 
            // tbTooltipDescriptionEn
            // 
            this.tbTooltipDescriptionEn.Location = new System.Drawing.Point(126, 106);
            this.tbTooltipDescriptionEn.Name = "tbTooltipDescriptionEn";
            this.tbTooltipDescriptionEn.Size = new System.Drawing.Size(379, 20);
            this.tbTooltipDescriptionEn.TabIndex = 3;
            // 
            // pnlGroupEdit
            // 
            this.pnlGroupEdit.Controls.Add(this.rtbGroupCommands);
            this.pnlGroupEdit.Controls.Add(this.lblGroupCommands);
            this.pnlGroupEdit.Location = new System.Drawing.Point(12, 187);
            this.pnlGroupEdit.Name = "pnlGroupEdit";
            this.pnlGroupEdit.Size = new System.Drawing.Size(274, 255);
            this.pnlGroupEdit.TabIndex = 4;
            // 
            // pnlCommandEdit
            // 
            this.pnlCommandEdit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlCommandEdit.Controls.Add(this.lblPrototypeTypeDesc);
            this.pnlCommandEdit.Controls.Add(this.lblReturnTypeDesc);
            this.pnlCommandEdit.Controls.Add(this.lblCategoriesDesc);
            this.pnlCommandEdit.Controls.Add(this.lblDynamicHelpDesc);
            this.pnlCommandEdit.Controls.Add(this.lblMethodCallDesc);
            this.pnlCommandEdit.Controls.Add(this.lblPrototypeType);
            this.pnlCommandEdit.Controls.Add(this.lblReturnType);
            this.pnlCommandEdit.Controls.Add(this.tbPrototypeType);
            this.pnlCommandEdit.Controls.Add(this.tbReturnType);
            this.pnlCommandEdit.Controls.Add(this.lblCategories);
            this.pnlCommandEdit.Controls.Add(this.tbCategories);
            this.pnlCommandEdit.Controls.Add(this.lblDynamicHelp);
            this.pnlCommandEdit.Controls.Add(this.tbDynamicHelp);
            this.pnlCommandEdit.Controls.Add(this.lblMethodCall);
            this.pnlCommandEdit.Controls.Add(this.tbMethodCall);
            this.pnlCommandEdit.Location = new System.Drawing.Point(12, 187);
            this.pnlCommandEdit.Name = "pnlCommandEdit";
            this.pnlCommandEdit.Size = new System.Drawing.Size(364, 255);
            this.pnlCommandEdit.TabIndex = 5;
            // 
            // lblPrototypeTypeDesc
            // 
            this.lblPrototypeTypeDesc.AutoSize = true;
            this.lblPrototypeTypeDesc.Location = new System.Drawing.Point(18, 226);
            this.lblPrototypeTypeDesc.Name = "lblPrototypeTypeDesc";
            this.lblPrototypeTypeDesc.Size = new System.Drawing.Size(323, 26);
            this.lblPrototypeTypeDesc.TabIndex = 4;
            this.lblPrototypeTypeDesc.Text = "Scope of command (ObjectProperty/ObjectMethod/StaticProperty/\r\nStaticMethod/Transformation)";
            // 
            // lblReturnTypeDesc
            // 
            this.lblReturnTypeDesc.AutoSize = true;
            this.lblReturnTypeDesc.Location = new System.Drawing.Point(18, 181);
            this.lblReturnTypeDesc.Name = "lblReturnTypeDesc";
            this.lblReturnTypeDesc.Size = new System.Drawing.Size(222, 13);
            this.lblReturnTypeDesc.TabIndex = 4;
            this.lblReturnTypeDesc.Text = "Type, that method returns (i.e. \"System.Void\")";
            // 
            // lblCategoriesDesc
            // 
            this.lblCategoriesDesc.AutoSize = true;
            this.lblCategoriesDesc.Location = new System.Drawing.Point(18, 134);
            this.lblCategoriesDesc.Name = "lblCategoriesDesc";
            this.lblCategoriesDesc.Size = new System.Drawing.Size(286, 13);
            this.lblCategoriesDesc.TabIndex = 4;
            this.lblCategoriesDesc.Text = "Allowed project categories (i.e. \"3D;2D;Console;Windows\")";
            // 
            // lblDynamicHelpDesc
            // 
            this.lblDynamicHelpDesc.AutoSize = true;
            this.lblDynamicHelpDesc.Location = new System.Drawing.Point(18, 86);
            this.lblDynamicHelpDesc.Name = "lblDynamicHelpDesc";
            this.lblDynamicHelpDesc.Size = new System.Drawing.Size(259, 13);
            this.lblDynamicHelpDesc.TabIndex = 4;
            this.lblDynamicHelpDesc.Text = "Dynamic XML documentation (i.e. \"#Method= Save\")";
            // 
            // lblMethodCallDesc
            // 
            this.lblMethodCallDesc.AutoSize = true;
            this.lblMethodCallDesc.Location = new System.Drawing.Point(18, 36);
            this.lblMethodCallDesc.Name = "lblMethodCallDesc";
            this.lblMethodCallDesc.Size = new System.Drawing.Size(168, 13);
            this.lblMethodCallDesc.TabIndex = 4;
            this.lblMethodCallDesc.Text = "Code of icon (i.e. \"{0}.Save({1,})\")";
            // 
            // lblPrototypeType
            // 
            this.lblPrototypeType.AutoSize = true;
            this.lblPrototypeType.Location = new System.Drawing.Point(3, 206);
            this.lblPrototypeType.Name = "lblPrototypeType";
            this.lblPrototypeType.Size = new System.Drawing.Size(78, 13);
            this.lblPrototypeType.TabIndex = 1;
            this.lblPrototypeType.Text = "Prototype type:";
            // 
            // lblReturnType
            // 
            this.lblReturnType.AutoSize = true;
            this.lblReturnType.Location = new System.Drawing.Point(3, 161);
            this.lblReturnType.Name = "lblReturnType";
            this.lblReturnType.Size = new System.Drawing.Size(65, 13);
            this.lblReturnType.TabIndex = 1;
            this.lblReturnType.Text = "Return type:";
            // 
            // tbPrototypeType
            // 
            this.tbPrototypeType.Location = new System.Drawing.Point(137, 203);
            this.tbPrototypeType.Name = "tbPrototypeType";
            this.tbPrototypeType.Size = new System.Drawing.Size(117, 20);
            this.tbPrototypeType.TabIndex = 3;
            // 
            // tbReturnType
            // 
            this.tbReturnType.Location = new System.Drawing.Point(137, 158);
            this.tbReturnType.Name = "tbReturnType";
            this.tbReturnType.Size = new System.Drawing.Size(117, 20);
            this.tbReturnType.TabIndex = 3;
            // 
            // lblCategories
            // 
            this.lblCategories.AutoSize = true;
            this.lblCategories.Location = new System.Drawing.Point(3, 114);
            this.lblCategories.Name = "lblCategories";
            this.lblCategories.Size = new System.Drawing.Size(118, 13);
            this.lblCategories.TabIndex = 1;
            this.lblCategories.Text = "Categories (2D, 3D, ...):";
            // 
            // tbCategories
            // 
            this.tbCategories.Location = new System.Drawing.Point(137, 111);
            this.tbCategories.Name = "tbCategories";
            this.tbCategories.Size = new System.Drawing.Size(117, 20);
            this.tbCategories.TabIndex = 3;
            // 
            // lblDynamicHelp
            // 
            this.lblDynamicHelp.AutoSize = true;
            this.lblDynamicHelp.Location = new System.Drawing.Point(3, 66);
            this.lblDynamicHelp.Name = "lblDynamicHelp";
            this.lblDynamicHelp.Size = new System.Drawing.Size(74, 13);
            this.lblDynamicHelp.TabIndex = 1;
            this.lblDynamicHelp.Text = "Dynamic help:";
            // 
            // tbDynamicHelp
            // 
            this.tbDynamicHelp.Location = new System.Drawing.Point(137, 63);
            this.tbDynamicHelp.Name = "tbDynamicHelp";
            this.tbDynamicHelp.Size = new System.Drawing.Size(117, 20);
            this.tbDynamicHelp.TabIndex = 3;
            // 
            // lblMethodCall
            // 
            this.lblMethodCall.AutoSize = true;
            this.lblMethodCall.Location = new System.Drawing.Point(3, 16);
            this.lblMethodCall.Name = "lblMethodCall";
            this.lblMethodCall.Size = new System.Drawing.Size(65, 13);
            this.lblMethodCall.TabIndex = 1;
            this.lblMethodCall.Text = "Method call:";
            // 
            // tbMethodCall
            // 
            this.tbMethodCall.Location = new System.Drawing.Point(137, 13);
            this.tbMethodCall.Name = "tbMethodCall";
            this.tbMethodCall.Size = new System.Drawing.Size(117, 20);
            this.tbMethodCall.TabIndex = 3;
            // 
            // lblTooltipCz
            // 
            this.lblTooltipCz.AutoSize = true;
            this.lblTooltipCz.Location = new System.Drawing.Point(14, 138);
            this.lblTooltipCz.Name = "lblTooltipCz";
            this.lblTooltipCz.Size = new System.Drawing.Size(81, 13);
            this.lblTooltipCz.TabIndex = 1;
            this.lblTooltipCz.Text = "Tooltip (Czech):";
            // 
            // lblTooltipDescriptionCz
            // 
            this.lblTooltipDescriptionCz.AutoSize = true;
            this.lblTooltipDescriptionCz.Location = new System.Drawing.Point(14, 164);
            this.lblTooltipDescriptionCz.Name = "lblTooltipDescriptionCz";
            this.lblTooltipDescriptionCz.Size = new System.Drawing.Size(102, 13);
            this.lblTooltipDescriptionCz.TabIndex = 1;
            this.lblTooltipDescriptionCz.Text = "Description (Czech):";
            // 
            // tbTooltipCz
            // 
            this.tbTooltipCz.Location = new System.Drawing.Point(126, 135);
            this.tbTooltipCz.Name = "tbTooltipCz";
            this.tbTooltipCz.Size = new System.Drawing.Size(379, 20);
            this.tbTooltipCz.TabIndex = 3;
            // 
            // tbTooltipDescriptionCz
            // 
            this.tbTooltipDescriptionCz.Location = new System.Drawing.Point(126, 161);
            this.tbTooltipDescriptionCz.Name = "tbTooltipDescriptionCz";
            this.tbTooltipDescriptionCz.Size = new System.Drawing.Size(379, 20);
            this.tbTooltipDescriptionCz.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(433, 461);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 32);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(360, 461);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(67, 32);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnLoadIconPicture
            // 
            this.btnLoadIconPicture.Location = new System.Drawing.Point(12, 461);
            this.btnLoadIconPicture.Name = "btnLoadIconPicture";
            this.btnLoadIconPicture.Size = new System.Drawing.Size(97, 32);
            this.btnLoadIconPicture.TabIndex = 6;
            this.btnLoadIconPicture.Text = "Get icon picture";
            this.btnLoadIconPicture.UseVisualStyleBackColor = true;
            this.btnLoadIconPicture.Click += new System.EventHandler(this.btnLoadIconPicture_Click);
            // 
            // btnSaveIconPicture
            // 
            this.btnSaveIconPicture.Location = new System.Drawing.Point(117, 461);
            this.btnSaveIconPicture.Name = "btnSaveIconPicture";
            this.btnSaveIconPicture.Size = new System.Drawing.Size(99, 32);
            this.btnSaveIconPicture.TabIndex = 6;
            this.btnSaveIconPicture.Text = "Save icon picture";
            this.btnSaveIconPicture.UseVisualStyleBackColor = true;
            this.btnSaveIconPicture.Click += new System.EventHandler(this.btnSaveIconPicture_Click);
            // 
            // btnEditIconPicture
            // 
            this.btnEditIconPicture.Location = new System.Drawing.Point(222, 461);
            this.btnEditIconPicture.Name = "btnEditIconPicture";
            this.btnEditIconPicture.Size = new System.Drawing.Size(99, 32);
            this.btnEditIconPicture.TabIndex = 6;
            this.btnEditIconPicture.Text = "Edit icon picture";
            this.btnEditIconPicture.UseVisualStyleBackColor = true;
            this.btnEditIconPicture.Click += new System.EventHandler(this.btnEditIconPicture_Click);
            // 
            // EditCommandForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 505);
            this.Controls.Add(this.btnEditIconPicture);
            this.Controls.Add(this.btnSaveIconPicture);
            this.Controls.Add(this.btnLoadIconPicture);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pnlCommandEdit);
            this.Controls.Add(this.pnlGroupEdit);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbTooltipDescriptionCz);
            this.Controls.Add(this.tbTooltipDescriptionEn);
            this.Controls.Add(this.tbTooltipCz);
            this.Controls.Add(this.tbTooltipEn);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.lblTooltipDescriptionCz);
            this.Controls.Add(this.lblTooltipCz);
            this.Controls.Add(this.lblTooltipDescriptionEn);
            this.Controls.Add(this.lblTooltipEn);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.pnlSelectedIcon);
            this.Name = "EditCommandForm";
            this.Text = "EditCommandForm";
            this.pnlGroupEdit.ResumeLayout(false);
            this.pnlGroupEdit.PerformLayout();
            this.pnlCommandEdit.ResumeLayout(false);
            this.pnlCommandEdit.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel pnlSelectedIcon;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblTooltipEn;
        private System.Windows.Forms.Label lblTooltipDescriptionEn;
        private System.Windows.Forms.RichTextBox rtbGroupCommands;
        private System.Windows.Forms.Label lblGroupCommands;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.TextBox tbTooltipEn;
        private System.Windows.Forms.TextBox tbTooltipDescriptionEn;
        private System.Windows.Forms.Panel pnlGroupEdit;
        private System.Windows.Forms.Panel pnlCommandEdit;
        private System.Windows.Forms.Label lblMethodCall;
        private System.Windows.Forms.Label lblReturnType;
        private System.Windows.Forms.TextBox tbReturnType;
        private System.Windows.Forms.Label lblCategories;
        private System.Windows.Forms.TextBox tbCategories;
        private System.Windows.Forms.Label lblDynamicHelp;
        private System.Windows.Forms.TextBox tbDynamicHelp;
        private System.Windows.Forms.TextBox tbMethodCall;
        private System.Windows.Forms.Label lblPrototypeType;
        private System.Windows.Forms.TextBox tbPrototypeType;
        private System.Windows.Forms.Label lblDynamicHelpDesc;
        private System.Windows.Forms.Label lblMethodCallDesc;
        private System.Windows.Forms.Label lblCategoriesDesc;
        private System.Windows.Forms.Label lblReturnTypeDesc;
        private System.Windows.Forms.Label lblPrototypeTypeDesc;
        private System.Windows.Forms.Label lblTooltipCz;
        private System.Windows.Forms.Label lblTooltipDescriptionCz;
        private System.Windows.Forms.TextBox tbTooltipCz;
        private System.Windows.Forms.TextBox tbTooltipDescriptionCz;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnLoadIconPicture;
        private System.Windows.Forms.Button btnSaveIconPicture;
        private System.Windows.Forms.Button btnEditIconPicture;
    }
}
