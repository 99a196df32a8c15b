/*
 * Defines glyphs for typed keywords and mouse buttons. TypedKeywordGlyph accepts only
 * identifier-like keystrokes. Its context menu offers predefined type names taken from the current
 * template's editor settings, and choosing one writes the name into the command text along with an
 * undo entry. TypeIsSubclassOfKeywordGlyph widens the left margin and draws its icon there next to
 * the text. MouseButtonsGlyph picks its image from the command's mouse button value and throws for
 * values that have no image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.IDE;
using MELMEREN.SourceCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.XUtility;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	public class TypedKeywordGlyph : InlineCodeGlyph, IBodyMethodGlyph
	{
		#region Ctor
		protected TypedKeywordGlyph( TypedKeywordCommand command ) : 
			base( command)
		{
		}
		#endregion

		#region Overrides

		public virtual bool IsBodyMethodGlyph
		{
			get { return false; }
		}

		protected override void EditKeyPress( KeyPressEventArgs e )
		{
			// Backspace (8), underscore, dot, @, letters and digits pass through. Any other key is
			// marked handled before the base handler sees it.
			if ( e.KeyChar != 8 && e.KeyChar != '_' && e.KeyChar != '.' && e.KeyChar != '@' && !Char.IsLetterOrDigit( e.KeyChar ) )
			{
				e.Handled = true;
			}

			base.EditKeyPress (e);
		}

		#region Predefined types

		protected internal override void OnBuildContextMenu( IContextMenuProvider menu, Glyph[] glyphs )
		{
			// One menu item is created lazily and shared by every instance through a static field.
			if ( miPredefinedTypes == null )
			{
				miPredefinedTypes = new MenuItem( LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.TypedKeywordGlyph.PredefinedTypes") );
			}

			// The item is offered only when exactly one glyph is selected or this glyph is the
			// active one.
			if ( Editable && glyphs != null && ( glyphs.Length == 1 || this == this.Editor.ActiveGlyph ) )
			{
				if ( !menu.MenuItems.Contains( miPredefinedTypes ) )
				{
					if ( menu.MenuItems.Count > 0 )
					{
						// The separator is inserted at 0 first, so the menu item, inserted at 0
						// afterwards, sits above it.
						menu.MenuItems.Add( 0, new MenuItem("-" ) );
					}

					IIconCodeProjectService iCodeProjectService = (IIconCodeProjectService) XServiceManager.Services[ typeof(IIconCodeProjectService) ];
					// The submenu is rebuilt only when the current template differs from the one
					// last built for. The type list comes from whichever glyph first sees the new
					// template.
					if ( tempTemplate != iCodeProjectService.CurrentTemplate )
					{
						tempTemplate = iCodeProjectService.CurrentTemplate;
						new PredefinedTypeMenuBuilder( miPredefinedTypes, new PredefinedTypeMenuItemClicked( predefinedTypes_Clicked ), this.PredefinedTypes );
					}

					// The click handler works on this static reference rather than on the glyph
					// that built the menu, so the most recent menu owner receives the chosen type.
					contextMenuGlyph = this;
					miPredefinedTypes.Enabled = Editable;
					menu.MenuItems.Add( 0, miPredefinedTypes );
				}
			}

			base.OnBuildContextMenu (menu, glyphs);
		}

		/// <summary>
		/// Gets the value indicating whether browse is enabled
		/// </summary>
		public override bool BrowsingEnabled
		{
			get { return false; }
		}

		private void predefinedTypes_Clicked( string typeName )
		{
			TypedKeywordGlyph keywordGlyph = contextMenuGlyph;
			if ( keywordGlyph == null || keywordGlyph.Editor == null || keywordGlyph.InlineCodeCommand == null || keywordGlyph.InlineCodeCommand.Text == null )
				return;

			if ( keywordGlyph.Editor.CommandManager != null && keywordGlyph.Editor.UndoRedoEngine != null )
			{
				// The undo entry is recorded only if both the command manager and the undo engine
				// exist. The value below is set in either case.
				keywordGlyph.Editor.UndoRedoEngine.AddCommand( new ValueChangeCommand( keywordGlyph.Editor.CommandManager, "", keywordGlyph.InlineCodeCommand.Text, typeName ) );
			}

			keywordGlyph.InlineCodeCommand.Text.Value = typeName;
		}

		/// <summary>
		/// Gets a collection of strings indicating which typenames 
		/// will be shown in the context menu for this glyph.
		/// </summary>
		protected virtual string[] PredefinedTypes
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{ 
				IIconCodeProjectService iCodeProjectService = (IIconCodeProjectService) XServiceManager.Services[ typeof(IIconCodeProjectService) ];
				return iCodeProjectService.CurrentTemplate.BaltieEditor.BaltieEditorSettings.PredefinedTypes.Types; 
			}
		}

		private static System.Windows.Forms.MenuItem miPredefinedTypes = null;
		private static TypedKeywordGlyph contextMenuGlyph = null;
		private static Template tempTemplate = null;
		#endregion
		#endregion
	}

	[Serializable()]
	public class TypeIsSubclassOfKeywordGlyph : TypedKeywordGlyph
	{
		protected TypeIsSubclassOfKeywordGlyph() : this( new TypeIsSubclassOfKeywordCommand() )
		{
		}

		protected TypeIsSubclassOfKeywordGlyph( TypeIsSubclassOfKeywordCommand command ) : 
			base( command )
		{
		}
		public override int ImageIndex
		{
			[System.Diagnostics.DebuggerStepThrough]
			get{ return (int)IconCodeImageList.ImageIndices.TypedKeywordIsAssignableFrom; }
		}

		protected override Rectangle Margin
		{
			// The 43-pixel left margin leaves room for the icon drawn at Bounds.X + 1.
			get{ return new Rectangle(43,1,4,1); }
		}

		protected override void DrawContent (DrawGlyphEventArgs e)
		{
			base.DrawContent (e);
			// The icon is drawn after the base has painted the text.
			GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, ImageIndex );
		}
	}

	[Serializable()]
	public class MouseButtonsGlyph : StandartImageGlyph
	{
		protected MouseButtonsGlyph() : this( new MouseButtonsCommand() )
		{
		}

		protected MouseButtonsGlyph( MouseButtonsCommand command ) : 
			base( command )
		{
		}

		public MouseButtonsCommand MouseButtonsCommand
		{
			[System.Diagnostics.DebuggerStepThrough]
			get{ return (MouseButtonsCommand)IconCommand; }
		}

		public override int ImageIndex
		{
			get
			{
				MouseButtonsEnum eValue = this.MouseButtonsCommand.MouseButtons.Value; 
				// Only Left, Right, Middle, None and AnyMouse have images. The X buttons, the
				// combinations and any unlisted value fall through to the exception.
				switch( eValue )
				{
					case MouseButtonsEnum.Left:
						return (int) IconCodeImageList.ImageIndices.MouseLeftButton;
					case MouseButtonsEnum.Right:
						return (int) IconCodeImageList.ImageIndices.MouseRightButton;
					case MouseButtonsEnum.Middle:
						return (int) IconCodeImageList.ImageIndices.MouseMiddleButton;
					case MouseButtonsEnum.None:
						return (int) IconCodeImageList.ImageIndices.MouseNoButton;
					case MouseButtonsEnum.XButton1:
					case MouseButtonsEnum.XButton2:
					case MouseButtonsEnum.RightLeft:
					case MouseButtonsEnum.MiddleLeft:
					case MouseButtonsEnum.MiddleRight:
					case MouseButtonsEnum.MiddleRightLeft:
						break;
					case MouseButtonsEnum.AnyMouse:
						return (int) IconCodeImageList.ImageIndices.AnyMouse;
					default:
						break;
				}
				throw new ArgumentOutOfRangeException("MouseButtonsCommand.MouseButtons.Value", this.MouseButtonsCommand.MouseButtons.Value, string.Empty );
			}
		}
	}
}
