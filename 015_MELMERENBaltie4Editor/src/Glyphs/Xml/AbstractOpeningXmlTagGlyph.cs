using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;

using DrawTextFlags = MELMEREN.Win32.Utilities.DrawTextFlags;

using MELMEREN.Localization;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.IconCode.Xml;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using static MELMEREN.SourceCode.UserData.DataObject;
using static MELMEREN.IDE.CommandManager;

#if UNSAFE
using Point = System.Drawing.Point;
#endif

namespace MELMEREN.Baltie4.Editor.Glyphs.Xml {
	public abstract class AbstractOpeningXmlTagGlyph : AbstractXmlTagGlyph, IExtendableGlyph {
		#region Constructors
		protected AbstractOpeningXmlTagGlyph(IconCommand command) : base(command) {
		}
		#endregion
		#region Methods
		public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs) {
			if (persistant) {
				IconCommand c = this.AbstractOpeningXmlTagCommand.CreateClosingTagCommand();
				if (c != null) {
					this.GlyphCollection.Insert(this.Index + 1, c);
				}
			}
			base.AfterInsertedFromTable(focus, persistant, glyphs);
		}
		protected override void DrawString(DrawGlyphEventArgs e) {
			if (DesignMode) {
				Glyph.DrawString(e, TagFont, this.AbstractXmlTagCommand.TagName, e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
			} else {
				if (this.AbstractOpeningXmlTagCommand.IsExtended.Value) {
					Glyph.DrawString(e, TagFont, "<" + this.AbstractXmlTagCommand.TagName, e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
				} else {
					Glyph.DrawString(e, TagFont, "<" + this.AbstractXmlTagCommand.TagName + ">", e.Bounds, e.ForeColor, e.ForeBrush, Color.Transparent, Brushes.Transparent, DrawTextFlags.DT_BOTTOM | DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_CENTER, true);
				}
			}
		}
		#endregion
		#region Properties
		public AbstractOpeningXmlTagCommand AbstractOpeningXmlTagCommand {
			get {return (AbstractOpeningXmlTagCommand)IconCommand;}
		}
		#endregion
		#region Events pipelines
		protected internal override void ValidateSelection(ValidateSelectionArgs e) {
			if (this.IconCommand.IconCode != null && ParenthesisSelectionValidator.Instance.ValidateSelection(this, e, this.AbstractOpeningXmlTagCommand.ParenthesisType, false)) {
				return;
			}
			base.ValidateSelection(e);
		}
		protected internal override void OnBuildContextMenu(IContextMenuProvider menu, Glyph[] glyphs) {
			base.OnBuildContextMenu(menu, glyphs);
			if (glyphs != null && glyphs[0] == this) {
				XmlAttributeInfo[] attributes = this.AbstractOpeningXmlTagCommand.SupportedAttributes;
				if (attributes != null && attributes.Length > 0) {
					Array.Sort<XmlAttributeInfo>(attributes, new XmlAttributeInfoComparer());
					MenuItem addAttribute = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Xml.AbstractOpeningXmlTagGlyph.AddAttribute"));
					foreach (XmlAttributeInfo info in attributes) {
						if (AbstractOpeningXmlTagGlyph.oldMenuItems == null) {
							AbstractOpeningXmlTagGlyph.oldMenuItems = new List<AbstractOpeningXmlTagGlyph.AttributeMenuItem>(attributes.Length);
						}
						addAttribute.MenuItems.Add(new AbstractOpeningXmlTagGlyph.AttributeMenuItem(info, new EventHandler(this.AddAttribute)));
					}
					if (this.Editor != null) {
						addAttribute.Enabled = !this.Editor.IsReadOnly && !this.Editor.IsViewerMode;
					}
					menu.MenuItems.Add(this.AbstractOpeningXmlTagCommand.IsExtended.Value ? 0 : 1, addAttribute);
				}
			}
		}

		#region AddAttribute
		private static List<AttributeMenuItem> oldMenuItems;
		private void AddAttribute(object sender, EventArgs e) {
			if (oldMenuItems != null) {
				foreach (AttributeMenuItem item in oldMenuItems) {
					item.Click -= this.AddAttribute;
				}
				oldMenuItems.Clear();
			}
			XmlAttributeInfo info = ((AttributeMenuItem)sender).AttributeInfo;
			this.Editor.BeginUpdate();
			if (this.Editor.UndoRedoEngine != null) {
				this.Editor.UndoRedoEngine.BeginUndoRedoOperation();
			}
			this.ConvertToExtendedVersion();
			Glyph nextEdit = null;
			try {
				int idx = this.Index;
				IconCommand icd = new PrototypeCommand(AbstractOpeningXmlTagGlyph.GetAttributeIconPrototype(info));
				this.GlyphCollection.Insert(++idx, icd);
				if (info.DefaultValue != null) {
					this.GlyphCollection.Insert(++idx, new EqualsCommand());
					if (info.AttributeType == typeof(Color)) {
						if (info.DefaultValue.Length == 0) {
							this.GlyphCollection.Insert(++idx, nextEdit = GlyphFactory.CreateInstance(new ColorCommand(Color.White)));
						} else {
							this.GlyphCollection.Insert(++idx, nextEdit = GlyphFactory.CreateInstance(new ColorCommand(ColorTranslator.FromHtml(info.DefaultValue))));
						}
					} else {
						// Try to find if we can do OnAs, OnOff, OffAs, OffOff constants
						string v = info.DefaultValue;	// Value
						string n = info.AttributeName;	// Name
						MELMEREN.Baltie4.IconCode.ConstantPrototypeManager.ConstantPrototype constantPrototype = null;
						string constId = null;
						if (n != null && n.Length > 1 && v != null && v.Length > 1) {
							constId = Char.ToUpper(n[0], CultureInfo.InvariantCulture) + n.Substring(1) + Char.ToUpper(v[0], CultureInfo.InvariantCulture) + v.Substring(1);
						}
						if (constId != null) {
							constantPrototype = MELMEREN.Baltie4.IconCode.ConstantPrototypeManager.GetConstantPrototype(constId);
						}
						if (constantPrototype != null) {
							this.GlyphCollection.Insert(++idx, nextEdit = GlyphFactory.CreateInstance(new VariableCallCommand(constantPrototype)));
						} else {
							this.GlyphCollection.Insert(++idx, nextEdit = GlyphFactory.CreateInstance(new LiteralCommand(info.DefaultValue)));
						}
					}
				}
				this.Editor.ResetSelection();
			} catch (Exception ex) {
				Application.OnThreadException(ex);
			}
			if (this.Editor.UndoRedoEngine != null) {
				this.Editor.UndoRedoEngine.EndUndoRedoOperation();
			}
			this.Editor.EndUpdate();
			if (nextEdit != null) {
				nextEdit.BeginEdit();
			}
		}
		#endregion
		#region GetAttributeIconPrototype
		public static IconPrototypeManager.IconPrototype GetAttributeIconPrototype(string attributeName) {
			if (attributeName == null) {
				throw new ArgumentNullException("attributeName");
			} else if (attributeName.Length <= 1) {
				throw new ArgumentOutOfRangeException("attributeName");
			} else {
				return IconPrototypeManager.GetIconPrototype("HTMLAttribute" + Char.ToUpper(attributeName[0], CultureInfo.InvariantCulture) + attributeName.Substring(1));
			}
		}
		public static IconPrototypeManager.IconPrototype GetAttributeIconPrototype(XmlAttributeInfo info) {
			if (info == null) {
				throw new ArgumentNullException("info");
			} else {
				return GetAttributeIconPrototype(info.AttributeName);
			}
		}
		#endregion
		#region Classes
		private class AttributeMenuItem : MenuItem {
			private XmlAttributeInfo attributeInfo;
			private IconPrototypeManager.IconPrototype prototype;
			private static Font font;
			static AttributeMenuItem() {
				AbstractOpeningXmlTagGlyph.AttributeMenuItem.font = new Font(SystemFonts.MenuFont, FontStyle.Bold);
			}
			protected override void OnMeasureItem(MeasureItemEventArgs e) {
				base.OnMeasureItem(e);
				Size textSize = Win32.Utilities.GDIMeasureText(e.Graphics, AbstractOpeningXmlTagGlyph.AttributeMenuItem.font, this.attributeInfo.AttributeName, Size.Empty, DrawTextFlags.DT_VCENTER);
				e.ItemHeight = GraphicsTheme.ImageList.ImageSize.Height + 4;
				e.ItemWidth = textSize.Width + 15 + GraphicsTheme.ImageList.ImageSize.Width;
			}
			protected override void OnDrawItem(DrawItemEventArgs e) {
				e.DrawBackground();
				Rectangle r = e.Bounds;
				GraphicsTheme.ImageList.Draw(e.Graphics, r.X + 5, r.Y + 2, this.prototype.ImageIndex);
				r.Width -= (10 + GraphicsTheme.ImageList.ImageSize.Width);
				r.X += (15 + GraphicsTheme.ImageList.ImageSize.Width);
				Win32.Utilities.GDIDrawText(e.Graphics, AbstractOpeningXmlTagGlyph.AttributeMenuItem.font, this.attributeInfo.AttributeName, r, e.ForeColor, DrawTextFlags.DT_VCENTER | DrawTextFlags.DT_SINGLELINE);
			}
			public AttributeMenuItem(XmlAttributeInfo attributeInfo, EventHandler handler) : base("", handler) {
				if (attributeInfo == null) {
					throw new ArgumentNullException("attributeInfo");
				} else {
					this.attributeInfo = attributeInfo;
					this.OwnerDraw = true;
					this.prototype = AbstractOpeningXmlTagGlyph.GetAttributeIconPrototype(attributeInfo);
					if (this.prototype == null) {
						throw new ArgumentOutOfRangeException("attributeInfo", attributeInfo.AttributeName, "Cannot find attribute in prototypes.");
					}
				}
			}
			public XmlAttributeInfo AttributeInfo {
				get {
					return this.attributeInfo;
				}
			}
		}
		#endregion
		#endregion
		IExtendableCommand IExtendableGlyph.IconCommand {
			get { return this.AbstractOpeningXmlTagCommand; }
		}
		public void ConvertToExtendedVersion() {
			if (!((IExtendableCommand)this.IconCommand).IsExtended.Value && this.GlyphCollection != null) {
				FastArray<Glyph> newGlyphs = new FastArray<Glyph>();
				CloseOpeningXmlTagCommand parenthesisCommand = new CloseOpeningXmlTagCommand();
				parenthesisCommand.IsClosing.Value = this.IconCommand is AbstractEmptyXmlTagCommand;
				parenthesisCommand.ParenthesisOwner.Value = this.AbstractXmlTagCommand.TagName;
				newGlyphs.Add(GlyphFactory.CreateInstance(parenthesisCommand));
				if (this.Editor.UndoRedoEngine != null) {
					this.Editor.UndoRedoEngine.BeginUndoRedoOperation();
				}
				this.GlyphCollection.InsertRange(this.Index + 1, newGlyphs.ToArray());
				if (this.Editor.CommandManager != null && this.Editor.UndoRedoEngine != null) {
					this.Editor.UndoRedoEngine.AddCommand(new MELMEREN.IDE.ValueChangeCommand(this.Editor.CommandManager, "", this.AbstractOpeningXmlTagCommand.IsExtended, true));
				}
				this.AbstractOpeningXmlTagCommand.IsExtended.Value = true;
				Editor.ResetSelection();
				if (this.Editor.UndoRedoEngine != null) {
					this.Editor.UndoRedoEngine.EndUndoRedoOperation();
				}
			}
		}
	}
}
