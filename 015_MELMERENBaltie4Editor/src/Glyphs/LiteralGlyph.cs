/*
 * Shows an icon-code literal as a glyph whose background colour encodes its type: String,
 * Character, Double, Float or Int32. While the literal is edited in a text box, the user picks its
 * implicit type with Up/Down or by clicking a stack of coloured bars at the right edge, and each
 * change is recorded for undo. Context-menu handlers are static and shared, so they store the
 * target glyph and model provider in static fields. A provider's callback then writes the text,
 * implicit type and subtype back to the LiteralCommand. Drawing, measuring and starting an edit go
 * through CustomRenderer, which is the glyph itself unless a Tile or Model subtype has built a
 * ProviderCustomRenderer and the command's CustomRenderer flag is on. AssignCommand subscribes to
 * SubType and CustomRenderer changes so that renderer is rebuilt whenever either changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Baltie4.IconCode;

using MELMEREN.IDE;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.XSpace;
using MELMEREN.XUtility;
using MELMEREN.SourceCode;

using Keys=System.Windows.Forms.Keys;
using FileDialog=System.Windows.Forms.FileDialog;
using MELMEREN.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using static MELMEREN.Win32.Utilities;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph for a LiteralCommand that also acts as its own default ICustomLiteralRenderer,
	/// returned by CustomRenderer when no provider renderer applies.
	/// </summary>
	[Serializable]
	[UIGlyphEditor(typeof(TextBoxEditorWithNumericKeyboard), typeof(UIControlEditor))]
	public class LiteralGlyph : TextGlyph, ICustomLiteralRenderer
	{
		/// <summary>
		/// Geometry of the type bars: each is TypeWidth by TypeHeight pixels, stacked downward from
		/// TypeOffset below the top edge and ending TypeOffset left of the right edge, so five
		/// types take 25 pixels.
		/// </summary>
		private const int TypeHeight=5;
		private const int TypeWidth=39;
		private const int TypeOffset=2;

		protected LiteralGlyph(LiteralCommand command)
			: base(command)
		{
		}

		/// <summary>
		/// Adds items only for a single, editable glyph. Every item is inserted at index 0, so the
		/// separator added first ends up below the new items and above the existing ones. With no
		/// provider renderer the result is tile or model chooser, then file chooser, then
		/// separator.
		/// </summary>
		protected internal override void OnBuildContextMenu(IContextMenuProvider menu, Glyph[] glyphs)
		{
			if(glyphs!=null && glyphs.Length==1 && Editable)
			{
				if(chooseModel==null)
				{
					chooseTile=new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.LiteralGlyph.ChooseTile"), new EventHandler(OnChooseTile));
					chooseFile=new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.LiteralGlyph.ChooseFile"), new EventHandler(OnChooseFile));
					chooseModel=new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.LiteralGlyph.ChooseModel"), new EventHandler(OnChooseModel));
					chooseModel=new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.LiteralGlyph.ChooseModel"), new EventHandler(OnChooseModel));

					showAsLiteral=new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.LiteralGlyph.ShowAsLiteral"), new EventHandler(OnShowAsLiteral));
				}

				if(menu.MenuItems.Count>0)
				{
					menu.MenuItems.Add(0, new MenuItem("-"));
				}

				string subType=SubType;

				// String.Compare with true ignores case. An empty subtype enables the tile chooser
				// for any type, while the model and file choosers need an untyped String literal
				// or a matching subtype. For example, subtype "image" enables only the file
				// chooser.
				chooseTile.Enabled=(subType.Length==0 || String.Compare(subType, "Tile", true)==0);
				chooseModel.Enabled=(LiteralType==LiteralType.String && subType.Length==0 || String.Compare(subType, "Model", true)==0);
				chooseFile.Enabled=(LiteralType==LiteralType.String && subType.Length==0 ||
					String.Compare(subType, "FileName", true)==0 ||
					String.Compare(subType, "AudioFileName", true)==0 ||
					String.Compare(subType, "VideoFileName", true)==0 ||
					String.Compare(subType, "ImageFileName", true)==0 ||
					String.Compare(subType, "Image", true)==0 ||
					String.Compare(subType, "Bitmap", true)==0 ||
					String.Compare(subType, "Texture", true)==0 ||
					String.Compare(subType, "Scene", true)==0 ||
					String.Compare(subType, "SceneFileName", true)==0);

				// customRenderer exists only for Tile or Model subtypes; then the sole item
				// offered is the toggle, checked while the provider renderer is the active one.
				if(customRenderer!=null)
				{
					showAsLiteral.Checked=(CustomRenderer==this);
					menu.MenuItems.Add(0, showAsLiteral);
				}
				else
				{
					menu.MenuItems.Add(0, chooseFile);

					// The template category decides between tile and model chooser; any other
					// category offers only the file chooser.
					if(IconCommand.CurrentTemplateCategory=="2D")
					{
						menu.MenuItems.Add(0, chooseTile);
					}
					else if(IconCommand.CurrentTemplateCategory=="3D")
					{
						menu.MenuItems.Add(0, chooseModel);
					}
				}
			}
			base.OnBuildContextMenu(menu, glyphs);
		}

		/// <summary>
		/// Writes a chosen name back to the command; a null name means the chooser was cancelled
		/// and nothing changes. Values are assigned first, then one undo operation records an
		/// old-to-new entry for each value that actually changed. Without an undo engine the values
		/// still change.
		/// </summary>
		private void SetModelName2(string name, IModelControllerProvider currentProvider, string subType)
		{
			if(name==null)
				return;

			string oldName=LiteralCommand.Text.Value;

			// While editing, the name goes into the text box instead, so the command text is left
			// for the edit to commit.
			if(!IsEditing)
				LiteralCommand.Text.Value=name;

			LiteralType type=LiteralCommand.ImplicitLiteralType.Value;
			LiteralType newType=LiteralType.String;
			// Only a provider whose identifiers are int makes the literal Int32; file paths, with
			// no provider, stay String.
			if(currentProvider!=null && currentProvider.ModelIdentifierType!=typeof(string) && currentProvider.ModelIdentifierType==typeof(int))
				newType=LiteralType.Int32;

			LiteralCommand.ImplicitLiteralType.Value=newType;

			string oldSubType=LiteralCommand.SubType.Value;
			LiteralCommand.SubType.Value=subType;

			if(editor.UndoRedoEngine!=null && editor.CommandManager!=null)
			{
				editor.UndoRedoEngine.BeginUndoRedoOperation();
				if(!IsEditing && oldName!=name)
					editor.UndoRedoEngine.AddCommand(new ValueChangeCommand(editor.CommandManager, String.Empty, LiteralCommand.Text, oldName, name));
				if(newType!=type)
					editor.UndoRedoEngine.AddCommand(new ValueChangeCommand(editor.CommandManager, String.Empty, LiteralCommand.ImplicitLiteralType, type, newType));
				if(oldSubType!=subType)
					editor.UndoRedoEngine.AddCommand(new ValueChangeCommand(editor.CommandManager, String.Empty, LiteralCommand.SubType, oldSubType, subType));
				editor.UndoRedoEngine.EndUndoRedoOperation();
			}

			// Selects the whole inserted name so the next keystroke replaces it.
			if(IsEditing && CurrentTextBaseEditor!=null)
			{
				CurrentTextBaseEditor.Text=name;
				CurrentTextBaseEditor.SelectionStart=0;
				CurrentTextBaseEditor.SelectionLength=name.Length;
			}
		}

		/// <summary>
		/// ModelViewerCallback passes only the name, so these two wrappers bind the subtype.
		/// </summary>
		private static void SetModelNameTile(string name)
		{
			SetModelName(name, "Tile");
		}

		private static void SetModelNameModel(string name)
		{
			SetModelName(name, "Model");
		}

		/// <summary>
		/// Routes a chooser result to the glyph recorded by the last menu handler, with the
		/// provider it recorded; does nothing when no glyph was recorded.
		/// </summary>
		private static void SetModelName(string name, string subType)
		{
			if(lastSelectedGlyph==null)
				return;

			lastSelectedGlyph.SetModelName2(name, currentProvider, subType);
		}

		/// <summary>
		/// Static handlers recover the editor from the menu's SourceControl and the target from the
		/// first actual glyph, since the menu is built only for single selections. The name arrives
		/// later through SetModelNameTile.
		/// </summary>
		private static void OnChooseTile(object sender, EventArgs e)
		{
			ContextMenu menu=(ContextMenu)((MenuItem)sender).Parent;
			BaltieEditorControl editor=(BaltieEditorControl)menu.SourceControl;

			lastSelectedGlyph=(LiteralGlyph)editor.ContextMenuStrategy.GetActualGlyphs()[0];

			currentProvider=Conjure2DTileProvider.Instance;
			currentProvider.Activate(editor.SimpleDragDropController, new ModelViewerCallback(SetModelNameTile), false);
		}

		private static void OnChooseFile(object sender, EventArgs e)
		{
			ContextMenu menu=(ContextMenu)((MenuItem)sender).Parent;
			BaltieEditorControl editor=(BaltieEditorControl)menu.SourceControl;
			
			lastSelectedGlyph=(LiteralGlyph)editor.ContextMenuStrategy.GetActualGlyphs()[0];

			// No provider, so SetModelName2 keeps the literal a String.
			currentProvider=null;

			OpenFileDialog fileDialog=new OpenFileDialog();

			// Disabling these checks lets the user type a path that does not exist yet.
			fileDialog.CheckPathExists=false;
			fileDialog.CheckFileExists=false;
			fileDialog.AddExtension=false;
			fileDialog.Filter=LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.AllFiles")+"|*.*";

			if(FileDialogGlyph.ChooseFile(lastSelectedGlyph, fileDialog)==DialogResult.OK)
			{
				IProjectService projectService=(IProjectService)XServiceManager.Services[typeof(IProjectService)];

				string localProjectFolder=XFileResourceLocator.ProjectFolder;
				string filePath=fileDialog.FileName;

				// The path is stored relative to the project folder only when that folder is known
				// and the project is saved; otherwise it stays absolute. Either way the subtype
				// becomes "FileName", whatever file-like subtype it had.
				if(localProjectFolder!=null && localProjectFolder.Length>0 && filePath!=null && projectService.CurrentProject!=null && projectService.CurrentProject.IsSaved)
				{
					SetModelName(Glyph.FormatFilePathURI(XFilePathUtility.GetRelativePath(filePath, localProjectFolder)), "FileName");
				}
				else
				{
					SetModelName(Glyph.FormatFilePathURI(fileDialog.FileName), "FileName");
				}
			}
		}

		private static void OnChooseModel(object sender, EventArgs e)
		{
			ContextMenu menu=(ContextMenu)((MenuItem)sender).Parent;
			BaltieEditorControl editor=(BaltieEditorControl)menu.SourceControl;

			lastSelectedGlyph=(LiteralGlyph)editor.ContextMenuStrategy.GetActualGlyphs()[0];

			currentProvider=Conjure3DXModelProvider.Instance;
			currentProvider.Activate(editor.SimpleDragDropController, new ModelViewerCallback(SetModelNameModel), false);
		}

		/// <summary>
		/// Flipping the flag fires CustomRenderer_ValueChanged, which rebuilds the renderer, so the
		/// glyph switches between preview and plain literal.
		/// </summary>
		private static void OnShowAsLiteral(object sender, EventArgs e)
		{
			ContextMenu menu=(ContextMenu)((MenuItem)sender).Parent;
			BaltieEditorControl editor=(BaltieEditorControl)menu.SourceControl;

			lastSelectedGlyph=(LiteralGlyph)editor.ContextMenuStrategy.GetActualGlyphs()[0];

			lastSelectedGlyph.LiteralCommand.CustomRenderer.Value=!(lastSelectedGlyph.LiteralCommand.CustomRenderer.Value);
		}

		/// <summary>
		/// Pairs the 2D tile provider with the "Tile" subtype for preview drawing and choosing.
		/// </summary>
		public class TileCustomRenderer : ProviderCustomRenderer
		{
			public override IModelControllerProvider Provider
			{
				get
				{
					return Conjure2DTileProvider.Instance;
				}
			}

			public override string SubType
			{
				get
				{
					return "Tile";
				}
			}
		}

		/// <summary>
		/// Pairs the 3D model provider with the "Model" subtype.
		/// </summary>
		public class ModelCustomRenderer : ProviderCustomRenderer
		{
			public override string SubType
			{
				get
				{
					return "Model";
				}
			}

			public override IModelControllerProvider Provider
			{
				get
				{
					return Conjure3DXModelProvider.Instance;
				}
			}
		}

		/// <summary>
		/// Draws a literal as a provider preview. The provider cookie is built from the glyph's
		/// text and cached together with that text in oldValue, so it is rebuilt only when the text
		/// changes. Dispose releases the cookie. One instance serves one glyph, created in
		/// SubType_ValueChanged.
		/// </summary>
		public abstract class ProviderCustomRenderer : ICustomLiteralRenderer, IDisposable
		{
			private LiteralGlyph glyph;
			private object cookie;
			private string oldValue;

			public abstract string SubType
			{
				get;
			}

			public abstract IModelControllerProvider Provider
			{
				get;
			}

			/// <summary>
			/// Replaces the text box with the provider's chooser. Returning true makes BeginEdit
			/// skip the base editor. The edit ends in SetModelName, which passes cancel as true
			/// when the chooser returned null.
			/// </summary>
			public virtual bool BeginCustomEditor(LiteralGlyph glyph)
			{
				this.glyph=glyph;

				glyph.OnBeginEditing();
				Provider.Activate(glyph.Editor.SimpleDragDropController, new ModelViewerCallback(SetModelName), false);

				return true;
			}

			private void SetModelName(string name)
			{
				glyph.SetModelName2(name, Provider, SubType);

				glyph.OnEndEditing(name==null);
			}

			public virtual void DrawBackground(LiteralGlyph glyph, DrawGlyphEventArgs e)
			{
			}

			/// <summary>
			/// Draws only when printing or not editing. The old cookie is destroyed before a new
			/// one is made for changed text. If the cookie is null nothing is drawn; if the image
			/// rectangle is empty or DrawImage fails, a placeholder image is drawn 3 pixels inside
			/// the bounds.
			/// </summary>
			public virtual void DrawContent(LiteralGlyph glyph, DrawGlyphEventArgs e)
			{
				if(e.IsPrinting || !glyph.IsEditing)
				{
					if(oldValue!=glyph.Text)
					{
						oldValue=glyph.Text;
						if(cookie!=null)
						{
							Provider.DestroyCookie(cookie);
							cookie=null;
						}
						cookie=Provider.CreateCookie(glyph, glyph.Text);
					}

					if(cookie!=null)
					{
						if(Provider.ShouldDrawBackground(cookie))
						{
							// Black fill inset by one pixel; its width comes from EditorGridWidth,
							// not from the bounds.
							e.Graphics.FillRectangle(Brushes.Black, e.Bounds.X+1, e.Bounds.Y+1, glyph.EditorGridWidth-2, e.Bounds.Height-2);
						}

						Rectangle imageRect=Provider.GetImageRectangle(cookie);
						if(imageRect!=Rectangle.Empty)
						{
							// The provider's rectangle is relative to the glyph, so it is shifted
							// by the bounds' origin.
							imageRect.X+=e.Bounds.X;
							imageRect.Y+=e.Bounds.Y;

							if(Provider.DrawImage(cookie, e.Graphics, imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height))
							{
								return;
							}
						}
						e.Graphics.DrawImage(GraphicsTheme.ImageCannotBeLoaded, e.Bounds.X+3, e.Bounds.Y+3);
					}
				}
			}

			/// <summary>
			/// Returns a constant 1.0 whatever the text.
			/// </summary>
			public double MeasureGlyph(LiteralGlyph glyph, Graphics g)
			{
				return 1.0;
			}

			#region IDisposable Members

			public void Dispose()
			{
				if(cookie!=null)
				{
					Provider.DestroyCookie(cookie);
					cookie=null;
				}
			}

			#endregion
		}

		/// <summary>
		/// A fresh, empty literal (firstTime) shows the plain glyph colour until Up/Down reveals
		/// the implicit type; afterwards the colour follows the command's LiteralType.
		/// LiteralBackBrush must make the same choice.
		/// </summary>
		internal protected Color LiteralBackColor
		{
			get
			{
				if(firstTime)
				{
					if(showImplicitType)
					{
						return GetLiteralTypeColor(ImplicitStyle);
					}
					else
					{
						return this.BackColor;
					}
				}
				else
				{
					return GetLiteralTypeColor(LiteralType);
				}
			}
		}

		internal protected Brush LiteralBackBrush
		{
			get
			{
				if(firstTime)
				{
					if(showImplicitType)
					{
						return GetLiteralTypeBrush(ImplicitStyle);
					}
					else
					{
						return this.BackBrush;
					}
				}
				else
				{
					return GetLiteralTypeBrush(LiteralType);
				}
			}
		}

		/// <summary>
		/// Up and Down step through order. On a fresh literal the first press only reveals the
		/// implicit type, starting at order[0], without moving. Until then, steps skip types the
		/// command cannot convert to; once revealed, every type is reachable. For example, Up from
		/// Double gives Character, and Down from Int32 wraps to String.
		/// </summary>
		protected override void EditKeyDown(KeyEventArgs e)
		{
			if(IsEditing && !BrowsingEnabled & !e.Handled)
			{
				LiteralType current=LiteralType;

				if(firstTime)
				{
					if(showImplicitType)
					{
						current=ImplicitStyle;
					}
					else
					{
						current=order[0];
					}
				}

				LiteralType type=current;

				if(e.KeyData==Keys.Up)
				{
					if(firstTime && !showImplicitType)
					{
						showImplicitType=true;
						ImplicitStyle=current;
						e.Handled=true;

						if(showImplicitType)	RefreshTextEditorBackColor();
						return;
					}
					else
					{
						e.Handled=true;

						do
						{
							type=GetPreviousLiteralType(type);
						}
						while(!showImplicitType && !LiteralCommand.CanConvertTo(type));

						ImplicitStyle=type;
					}
				}
				else if(e.KeyData==Keys.Down)
				{
					if(firstTime && !showImplicitType)
					{
						showImplicitType=true;
						ImplicitStyle=current;
						e.Handled=true;

						if(showImplicitType)	RefreshTextEditorBackColor();
						return;
					}
					else
					{
						e.Handled=true;

						do
						{
							type=GetNextLiteralType(type);
						}
						while(!showImplicitType && !LiteralCommand.CanConvertTo(type));

						ImplicitStyle=type;
					}
				}

				// current holds the type before the key, so a change gets one undo entry and a
				// recolour.
				if(current!=ImplicitStyle)
				{
					if(editor!=null && editor.CommandManager!=null)
					{
						editor.UndoRedoEngine.AddCommand(new ValueChangeCommand(editor.CommandManager, String.Empty, LiteralCommand.ImplicitLiteralType, current, ImplicitStyle));
					}

					if(showImplicitType)	RefreshTextEditorBackColor();
				}
			}
			base.EditKeyDown (e);
		}

		/// <summary>
		/// Wraps at both ends. A type not found in order gives index -1, so next yields String and
		/// previous yields Int32.
		/// </summary>
		private static LiteralType GetNextLiteralType(LiteralType type)
		{
			int index=Array.IndexOf(order, type);
			index++;
			if(index>=order.Length)	index=0;

			return order[index];
		}

		private static LiteralType GetPreviousLiteralType(LiteralType type)
		{
			int index=Array.IndexOf(order, type);
			index--;
			if(index<0)	index=order.Length-1;

			return order[index];
		}

		/// <summary>
		/// Base drawing comes first; design mode shows the literal icon instead of the renderer's
		/// background.
		/// </summary>
		protected override void DrawBackground(DrawGlyphEventArgs e)
		{
			base.DrawBackground(e);
			if(!DesignMode)
			{
				CustomRenderer.DrawBackground(this, e);
			}
			else
			{
				GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X+1, e.Bounds.Y+1, ImageIndex);
			}
		}

		/// <summary>
		/// Draws the renderer's background without the base glyph's background.
		/// </summary>
		internal void DrawOnlyBackground(DrawGlyphEventArgs e)
		{
			CustomRenderer.DrawBackground(this, e);
		}

		/// <summary>
		/// The default renderer paints the type colour only when not editing; while editing,
		/// DrawShadow and the text box show it.
		/// </summary>
		void ICustomLiteralRenderer.DrawBackground(LiteralGlyph glyph, DrawGlyphEventArgs e)
		{
			if(e.IsPrinting || !glyph.IsEditing)
			{
				DrawLiteralBackground(e.Graphics, e.Bounds, glyph.LiteralBackBrush);
			}
		}

		/// <summary>
		/// Inflate(-4, -1) then X+1 turns bounds 0,0,100,20 into 5,1,92,18. The literal colour is
		/// passed so selected text is drawn over the right background.
		/// </summary>
		void ICustomLiteralRenderer.DrawContent(LiteralGlyph glyph, DrawGlyphEventArgs e)
		{
			if(e.IsPrinting || !glyph.IsEditing)
			{
				Rectangle rectangle=e.Bounds;
				rectangle.Inflate(-4, -1);
				rectangle.X+=1;
				Glyph.DrawString(e, e.Font, glyph.Text, rectangle, e.ForeColor, e.ForeBrush, LiteralBackColor, glyph.LiteralBackBrush, DrawTextFlags.NoPrefix|DrawTextFlags.NoClip|DrawTextFlags.SingleLine|DrawTextFlags.VerticalCenter, false, glyph.SelectionIndex, glyph.SelectionLength, glyph.HighlightColor, glyph.HighlightTextColor);
			}
		}

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent(e);
			if(!DesignMode)
			{
				CustomRenderer.DrawContent(this, e);
			}
		}

		/// <summary>
		/// Returns false so BeginEdit falls back to the base text editor.
		/// </summary>
		bool ICustomLiteralRenderer.BeginCustomEditor(LiteralGlyph glyph)
		{
			return false;
		}

		/// <summary>
		/// The Width field serves as the right inset, as DrawShadow shows: 44 while editing leaves
		/// room for the type bars (TypeWidth plus TypeOffset is 41), 4 otherwise.
		/// </summary>
		protected override Rectangle Margin
		{
			get
			{
				if(IsEditing)
					return new Rectangle(4, 1, 44, 1);
				else
					return new Rectangle(4, 1, 4, 1);
			}
		}

		/// <summary>
		/// While editing, fills the area behind the text box with the literal colour up to the
		/// right inset. It then draws a bar for each type the command can convert to, or, on a
		/// fresh literal, each type it supports.
		/// </summary>
		protected override void DrawShadow(DrawGlyphEventArgs e)
		{
			base.DrawShadow(e);

			if(IsEditing && !e.IsPrinting)
			{
				Rectangle bounds=e.Bounds;
				bounds.Inflate(-3, -5);
				e.Graphics.FillRectangle(LiteralBackBrush, Rectangle.FromLTRB(e.Bounds.X+3, e.Bounds.Y+4, e.Bounds.Right-Margin.Width+1, e.Bounds.Bottom-5));
			}
		
			if(!DesignMode &&
				!e.IsPrinting &&
				IsEditing)
			{
				for(int i=0; i<order.Length; i++)
				{
					LiteralType literalType=order[i];

					if(LiteralCommand.CanConvertTo(literalType) || (firstTime && LiteralCommand.SupportsLiteralType(literalType)))
					{
						using(Brush brush=new SolidBrush(GetColor(true, GetLiteralTypeColor(literalType))))
						{
							Rectangle rectangle=GetLiteralTypeRectangle(literalType);
							e.Graphics.FillRectangle(brush, rectangle);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the given colour when opaque, else the glyph's BackColor; DrawShadow always
		/// passes true.
		/// </summary>
		private Color GetColor(bool opaque, Color color)
		{
			if(opaque)
				return color;

			return BackColor;
		}

		/// <summary>
		/// Colours the text box to match the literal as soon as the editor starts.
		/// </summary>
		protected internal override void InitializeUIGlyphEditor(UIGlyphEditor glyphEditor)
		{
			base.InitializeUIGlyphEditor(glyphEditor);

			TextBaseEditor editor=CurrentTextBaseEditor;
			if(editor!=null)
			{
				editor.BackColor=LiteralBackColor;
			}
		}

		/// <summary>
		/// While editing, the text measure from the base applies; otherwise the renderer decides,
		/// where the default defers to the base and a provider renderer returns 1.0.
		/// </summary>
		protected internal override double MeasureGlyph(Graphics g)
		{
			if(IsEditing)
			{
				return base.MeasureGlyph(g);
			}
			else
			{
				return CustomRenderer.MeasureGlyph(this, g);
			}
		}

		double ICustomLiteralRenderer.MeasureGlyph(LiteralGlyph glyph, Graphics g)
		{
			return base.MeasureGlyph(g);
		}


		/// <summary>
		/// A persistent insert of an empty literal is flagged firstTime unless the designer
		/// variable is present and false. The flag is cleared by EndEdit or by the first non-empty
		/// text in OnCommandChanged.
		/// </summary>
		public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
		{
			base.AfterInsertedFromTable (focus, persistant, glyphs);

			if(persistant)
			{
				if(this.Editor.DesignerVariables["Behavior.EditAfterEditing"]==null ||
					(bool)this.Editor.DesignerVariables["Behavior.EditAfterEditing"])
				{
					if(this.Text==null || this.Text.Length==0)
					{
						firstTime=true;
					}
				}
			}
		}

		#region Properties

		public override SourceCode.IStringValue GetEditingStringValue()
		{
			return this.LiteralCommand.Text;
		}
		/// <summary>
		/// False in read-only or viewer mode; true when there is no editor.
		/// </summary>
		public override bool Editable
		{
			get
			{
				if (this.Editor != null)
				{
					if (this.Editor.IsReadOnly || this.Editor.IsViewerMode)
						return false;
				}
				return true;
			}
		}

		public MELMEREN.Baltie4.IconCode.LiteralCommand LiteralCommand
		{
			get
			{
				return (MELMEREN.Baltie4.IconCode.LiteralCommand)IconCommand;
			}
		}

		/// <summary>
		/// The setter writes the implicit type, then beeps when LiteralType, read afterwards,
		/// differs from the requested value.
		/// </summary>
		public LiteralType ImplicitStyle
		{
			get
			{
				return ((LiteralCommand)IconCommand).ImplicitLiteralType.Value;
			}
			set
			{
				((LiteralCommand)IconCommand).ImplicitLiteralType.Value=value;

				if(LiteralCommand.LiteralType!=value)
				{
					XApplicationUtility.Beep();
				}
			}
		}

		/// <summary>
		/// The literal icon index is given only in design mode; otherwise 0.
		/// </summary>
		public override int ImageIndex
		{
			get
			{
				if(DesignMode)
					return (int)GraphicsTheme.Image.Literal;

				return 0;
			}
		}

		#endregion

		/// <summary>
		/// Public static colours; each brush is built once from its colour when the class
		/// initialises, so reassigning a colour later does not change its brush.
		/// </summary>
		public static Color StringLiteralColor=Color.FromArgb(254, 254, 0);
		public static Color SingleLiteralColor=Color.FromArgb(Color.Lime.ToArgb());
		public static Color Int32LiteralColor=Color.FromArgb(Color.Aqua.ToArgb());
		public static Color DoubleLiteralColor=Color.FromArgb(0, 196, 0);
		public static Color CharLiteralColor=Color.FromArgb(255, 128, 128);

		public static Brush StringLiteralBrush=new SolidBrush(StringLiteralColor);
		public static Brush SingleLiteralBrush=new SolidBrush(SingleLiteralColor);
		public static Brush Int32LiteralBrush=new SolidBrush(Int32LiteralColor);
		public static Brush DoubleLiteralBrush=new SolidBrush(DoubleLiteralColor);
		public static Brush CharLiteralBrush=new SolidBrush(CharLiteralColor);

		/// <summary>
		/// firstTime marks a fresh, empty literal; showImplicitType is set by the first Up/Down and
		/// cleared when the text is edited.
		/// </summary>
		private bool firstTime=false;
		private bool showImplicitType=false;

		/// <summary>
		/// Fixes the Up/Down cycle, the top-to-bottom position of the type bars and the index that
		/// tooltipType refers to.
		/// </summary>
		private static LiteralType[] order=new LiteralType[]
			{
				LiteralType.String,
				LiteralType.Character,
				LiteralType.Double,
				LiteralType.Float,
				LiteralType.Int32
			};

		/// <summary>
		/// Shared by all literal glyphs and created on the first menu build.
		/// </summary>
		private static MenuItem chooseFile=null;
		private static MenuItem chooseModel=null;
		private static MenuItem chooseTile=null;
		private static MenuItem showAsLiteral=null;

		/// <summary>
		/// Hand-off from a menu handler to the chooser's later callback; a newer choice overwrites
		/// the glyph and provider of an earlier one.
		/// </summary>
		private static IModelControllerProvider currentProvider=null;
		private static LiteralGlyph lastSelectedGlyph=null;

		public static void DrawSingleLiteralBackground(Graphics g, Rectangle bounds)
		{
			DrawLiteralBackground(g, bounds, SingleLiteralBrush);
		}

		public static void DrawStringLiteralBackground(Graphics g, Rectangle bounds)
		{
			DrawLiteralBackground(g, bounds, StringLiteralBrush);
		}

		public static void DrawInt32LiteralBackground(Graphics g, Rectangle bounds)
		{
			DrawLiteralBackground(g, bounds, Int32LiteralBrush);
		}

		public static void DrawCharLiteralBackground(Graphics g, Rectangle bounds)
		{
			DrawLiteralBackground(g, bounds, CharLiteralBrush);
		}

		public static void DrawDoubleLiteralBackground(Graphics g, Rectangle bounds)
		{
			DrawLiteralBackground(g, bounds, DoubleLiteralBrush);
		}

		/// <summary>
		/// Two fills: a body and a lip 2 pixels narrower on each side below it. For bounds
		/// 0,0,50,24 the body is 3,6 to 47,17 and the lip is 5,17 to 45,19.
		/// </summary>
		public static void DrawLiteralBackground(Graphics g, Rectangle bounds, Brush brush)
		{
			if(g==null)
			{
				throw new ArgumentNullException("g");
			}

			g.FillRectangle(brush, Rectangle.FromLTRB(bounds.X+3, bounds.Y+6, bounds.Right-3, bounds.Bottom-7));
			g.FillRectangle(brush, Rectangle.FromLTRB(bounds.X+5, bounds.Bottom-7, bounds.Right-5, bounds.Bottom-5));
		}

		/// <summary>
		/// One rectangle, X+3,Y+4 to Right-3,Bottom-5, starting higher than the background body.
		/// </summary>
		public static void DrawLiteralShadow(Graphics g, Rectangle bounds, Brush brush)
		{
			g.FillRectangle(brush, Rectangle.FromLTRB(bounds.X+3, bounds.Y+4, bounds.Right-3, bounds.Bottom-5));
		}

		public static void DrawCharLiteralShadow(Graphics g, Rectangle bounds)
		{
			DrawLiteralShadow(g, bounds, CharLiteralBrush);
		}

		public static void DrawDoubleLiteralShadow(Graphics g, Rectangle bounds)
		{
			DrawLiteralShadow(g, bounds, DoubleLiteralBrush);
		}

		public static void DrawSingleLiteralShadow(Graphics g, Rectangle bounds)
		{
			DrawLiteralShadow(g, bounds, SingleLiteralBrush);
		}

		public static void DrawStringLiteralShadow(Graphics g, Rectangle bounds)
		{
			DrawLiteralShadow(g, bounds, StringLiteralBrush);
		}

		public static void DrawIntegerLiteralShadow(Graphics g, Rectangle bounds)
		{
			DrawLiteralShadow(g, bounds, Int32LiteralBrush);
		}

		/// <summary>
		/// Float maps to the Single colour; any type outside the five throws.
		/// </summary>
		public static Color GetLiteralTypeColor(LiteralType type)
		{
			switch(type)
			{
				case LiteralType.Float:
					return SingleLiteralColor;
				case LiteralType.Int32:
					return Int32LiteralColor;
				case LiteralType.String:
					return StringLiteralColor;
				case LiteralType.Character:
					return CharLiteralColor;
				case LiteralType.Double:
					return DoubleLiteralColor;
				default:
					throw new ArgumentOutOfRangeException("type", type, String.Empty);
			}
		}

		public static Brush GetLiteralTypeBrush(LiteralType type)
		{
			switch(type)
			{
				case LiteralType.Float:
					return SingleLiteralBrush;
				case LiteralType.Int32:
					return Int32LiteralBrush;
				case LiteralType.String:
					return StringLiteralBrush;
				case LiteralType.Character:
					return CharLiteralBrush;
				case LiteralType.Double:
					return DoubleLiteralBrush;
				default:
					throw new ArgumentOutOfRangeException("type", type, String.Empty);
			}
		}

		/// <summary>
		/// The command's LiteralType, distinct from the ImplicitStyle the user selects.
		/// </summary>
		public LiteralType LiteralType
		{
			get
			{
				return ((LiteralCommand)IconCommand).LiteralType;
			}			
		}

		/// <summary>
		/// While editing, a strip ending TypeOffset from the right edge and lying inside the top
		/// and bottom offsets is claimed as client area, so clicks on the type bars reach
		/// OnMouseDown.
		/// </summary>
		public override HitTestInfo HitTest(Point point)
		{
			Rectangle bounds=this.Bounds;
			if(IsEditing &&
				point.X>=bounds.Right-195-TypeOffset &&
				point.X<bounds.Right-TypeOffset &&
				point.Y>bounds.Y+TypeOffset-1 &&
				point.Y<bounds.Bottom-TypeOffset)
			{
				return HitTestInfo.Client;
			}

			return base.HitTest (point);
		}

		/// <summary>
		/// For Bounds 10,20,200,30, Right is 210, so x is 169; Double has index 2, so y is
		/// 20+2+2*5=32, giving 169,32,39,5. A type missing from order throws.
		/// </summary>
		private Rectangle GetLiteralTypeRectangle(LiteralType type)
		{
			Rectangle theBounds=Bounds;
			int x=theBounds.Right-TypeWidth-TypeOffset;
			int width=TypeWidth;
			int height=TypeHeight;
			int y=theBounds.Y+TypeOffset;

			int index=Array.IndexOf(order, type);
			if(index!=-1)
			{
				return new Rectangle(x, y+index*height, width, height);
			}
			
			throw new ArgumentOutOfRangeException("type", type, String.Empty);
		}

		#region Event Listeners

		/// <summary>
		/// Never null: a null command subtype reads as an empty string.
		/// </summary>
		public string SubType
		{
			get
			{
				if(this.LiteralCommand.SubType.Value==null)
					return String.Empty;
				else
					return this.LiteralCommand.SubType.Value;
			}
		}

		/// <summary>
		/// Index into order of the hovered type bar, or -1 when none.
		/// </summary>
		private int tooltipType=-1;

		/// <summary>
		/// Sets the cursor from the Cursor property, which shows a hand while a bar is hovered.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(IsEditing)
			{
				ToolTipType=LiteralHitTest(new Point(e.X, e.Y));
			}
			else
			{
				ToolTipType=-1;
			}
			Cursor.Current=this.Cursor;

			base.OnMouseMove (e);
		}

		private int ToolTipType
		{
			get
			{
				return tooltipType;
			}

			// Raises OnToolTipChanged only when the hovered bar changes.
			set
			{
				if(tooltipType!=value)
				{
					tooltipType=value;
					OnToolTipChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// A hovered bar gives that type's localised tooltip; otherwise the base tooltip.
		/// </summary>
		public override string ToolTip
		{
			get
			{
				if(tooltipType>=0 && tooltipType<order.Length)
				{
					switch(order[tooltipType])
					{
						case LiteralType.Int32:
							return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Int.ToolTip");
						case LiteralType.Float:
							return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Float.ToolTip");
						case LiteralType.Double:
							return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Double.ToolTip");
						case LiteralType.Character:
							return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Char.ToolTip");
						case LiteralType.String:
							return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.String.ToolTip");
					}
				} 
				return base.ToolTip;
			}
		}

		public override Cursor Cursor
		{
			get
			{
				if(tooltipType!=-1)
					return BaltieCursors.HandShow;

				return base.Cursor;
			}
		}

		/// <summary>
		/// Clears firstTime before the base ends the edit, so colours follow LiteralType again.
		/// </summary>
		public override void EndEdit(bool cancel)
		{
			firstTime=false;

			base.EndEdit (cancel);
		}

		/// <summary>
		/// A provider renderer opens its chooser and returns true, skipping the text box; the
		/// default renderer returns false. The glyph is repainted either way.
		/// </summary>
		public override void BeginEdit(UIGlyphEditor glyphEditor)
		{
			if(!CustomRenderer.BeginCustomEditor(this))
			{
				base.BeginEdit (glyphEditor);
			}

			Invalidate();
		}

		/// <summary>
		/// A click on a convertible type bar sets ImplicitStyle, records undo only if the value
		/// really changed, and returns focus to the text box. Any other click goes to the base.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(IsEditing && Editable)
			{
				LiteralType originalType=ImplicitStyle;

				LiteralType type;
				int index=LiteralHitTest(new Point(e.X, e.Y));
				if(index!=-1)
				{
					type=order[index];
				}
				else
				{
					base.OnMouseDown (e);
					return;
				}

				if(ImplicitStyle!=type)
				{
					ImplicitStyle=type;
					if(ImplicitStyle!=originalType)
					{
						if(editor!=null && editor.CommandManager!=null)
						{
							editor.UndoRedoEngine.AddCommand(new ValueChangeCommand(editor.CommandManager, String.Empty, LiteralCommand.ImplicitLiteralType, originalType, type));
						}
					}
				}

				CurrentTextBaseEditor.Focus();
			}
			else
			{
				base.OnMouseDown (e);
			}
		}

		/// <summary>
		/// Returns the first bar containing the point. A bar for a type the command cannot convert
		/// to returns -1, even though DrawShadow draws such bars on a fresh literal.
		/// </summary>
		private int LiteralHitTest(Point pt)
		{
			for(int i=0; i<order.Length; i++)
			{
				LiteralType literalType=order[i];
				if(GetLiteralTypeRectangle(literalType).Contains(pt))
				{
					if(LiteralCommand.CanConvertTo(literalType))
						return i;
					else
						return -1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Typing hides the implicit-type preview and recolours the text box back to the command's
		/// type.
		/// </summary>
		protected override void EditTextChanged()
		{
			if(showImplicitType)
			{
				showImplicitType=false;

				RefreshTextEditorBackColor();
			}

			base.EditTextChanged ();
		}

		/// <summary>
		/// The first non-empty text ends the fresh-literal state; the text box is recoloured on
		/// every command change while editing.
		/// </summary>
		protected override void OnCommandChanged(object sender, SourceCode.ChangeEventArgs e)
		{
			if(IsEditing)
			{
				if(firstTime && Text.Length!=0)
				{
					firstTime=false;
					Invalidate();
				}

				RefreshTextEditorBackColor();
			}

			base.OnCommandChanged (sender, e);
		}

		/// <summary>
		/// Expects an active text editor. A colour change repaints the whole glyph. Otherwise only
		/// the EditorGridWidth by EditorGridHeight area at the right end of GridWidth is repainted.
		/// </summary>
		private void RefreshTextEditorBackColor()
		{
			if(CurrentTextBaseEditor.BackColor!=LiteralBackColor)
			{
				CurrentTextBaseEditor.BackColor=LiteralBackColor;
				Invalidate();
			}
			else
			{
				Invalidate(new Rectangle(GridWidth-EditorGridWidth, 0, EditorGridWidth, EditorGridHeight));
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Creates the glyph with a new, empty LiteralCommand.
		/// </summary>
		protected LiteralGlyph()
			: this(new LiteralCommand())
		{

		}

		#endregion

		#region Custom Renderer

		/// <summary>
		/// Provider renderer built from the subtype; null for any subtype other than Tile or Model.
		/// </summary>
		private ICustomLiteralRenderer customRenderer;

		/// <summary>
		/// Returns the provider renderer only when one exists and the command's flag is on;
		/// otherwise the glyph itself.
		/// </summary>
		protected ICustomLiteralRenderer CustomRenderer
		{
			get
			{
				if(customRenderer!=null && LiteralCommand.CustomRenderer.Value)
				{
					return customRenderer;
				}
				else
				{
					return this;
				}
			}
		}

		/// <summary>
		/// Disposes the old renderer's cookie before replacing it, then matches the subtype
		/// ignoring case. AssignCommand calls it with null arguments.
		/// </summary>
		private void SubType_ValueChanged(object sender, MELMEREN.SourceCode.ChangeEventArgs e)
		{
			if(customRenderer is ProviderCustomRenderer)
			{
				((ProviderCustomRenderer)customRenderer).Dispose();
			}
			customRenderer=null;
			
			string subType=SubType;
			if(String.Compare(subType, "Tile", true)==0)
			{
				customRenderer=new TileCustomRenderer();
			}
			if(String.Compare(subType, "Model", true)==0)
			{
				customRenderer=new ModelCustomRenderer();
			}
		}

		private void CustomRenderer_ValueChanged(object sender, ChangeEventArgs e)
		{
			SubType_ValueChanged(sender, e);
		}

		/// <summary>
		/// Unsubscribes from the old command before the base swaps it, so the old command's events
		/// stop reaching this glyph. The new command is then subscribed and the renderer synced to
		/// its subtype.
		/// </summary>
		protected override void AssignCommand (IconCommand command)
		{
			if(LiteralCommand!=null)
			{
				LiteralCommand.SubType.ValueChanged-=new ChangeEventHandler(SubType_ValueChanged);
				LiteralCommand.CustomRenderer.ValueChanged-=new ChangeEventHandler(CustomRenderer_ValueChanged);
			}

			base.AssignCommand (command);

			if(LiteralCommand!=null)
			{
				LiteralCommand.SubType.ValueChanged+=new ChangeEventHandler(SubType_ValueChanged);
				LiteralCommand.CustomRenderer.ValueChanged+=new ChangeEventHandler(CustomRenderer_ValueChanged);
				SubType_ValueChanged(null, null);
			}
		}
		#endregion
	}
}
