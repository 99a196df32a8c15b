/*
 * Shows a borderless popup that edits one glyph at a time, drawn with a bitmap frame and anchored
 * above the glyph in a BaltieEditorControl. EditValue stores the glyph, and Close clears it and
 * hides the popup. Escape calls ResetValue and then Close. An auto-hide request ends the glyph's
 * edit unless SuspendAutoHide is set. Setting Editor moves the scroll subscription to the new
 * editor, so that scrolling re-anchors the popup to the glyph's new position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;

using Utilities=MELMEREN.Win32.Utilities;
using MELMEREN.Localization;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.Editor;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Summary description for ModalFormEditor.
	/// </summary>
	public class ModalFormEditor : RectAnchoredWindow,IUIEditorControl
	{
		#region Public static class properties

		public static string ToolTipOK
		{
			get { return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.ModalFormEditor.ToolTipOK"); }
		}

		public static string ToolTipCancel
		{
			get { return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.ModalFormEditor.ToolTipCancel"); }
		}

		#endregion

		/// <summary>
		/// GridWidth is the size of each frame corner bitmap and the offset where the edge strips
		/// start, and GridSmall is the edge strips' thickness.
		/// </summary>
		private const int GridWidth=12;
		private const int GridSmall=6;
		private const int GridSpan=2;

		private Glyph editingGlyph=null;

		public Glyph EditingGlyph
		{
			get { return editingGlyph; }
		}

		public void Paste()
		{
		}


		void IUIEditorControl.OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		void IUIEditorControl.OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
		}

		public virtual void EditValue(Glyph value)
		{
			this.editingGlyph = value;
		}

		/// <summary>
		/// While true, OnAutoHideRequest leaves the glyph edit open, for example while another
		/// window has focus.
		/// </summary>
		private bool suspendAutoHide;

		public bool SuspendAutoHide
		{
			get { return suspendAutoHide; }
			set
			{ 
				if (value != suspendAutoHide)
				{ 
					suspendAutoHide = value;
				}
			}
		}

		protected override void OnAutoHideRequest(EventArgs e)
		{
			// Ends the edit with true and does not hide the popup itself.
			if (EditingGlyph != null && !suspendAutoHide)
			{
				EditingGlyph.EndEdit(true);
			}
		}

		protected virtual void EditorOnAutoScrollPositionChanged(object sender, EventArgs e)
		{
			if (this.EditingGlyph==null)
				return;
			Point glyphPoint=this.EditingGlyph.CalcGlyphEditorBounds(this).Location;
			// Snaps the glyph's Y to the nearest zoomed grid row; with a row of 16 pixels, Y=37
			// gives addon 5 and snaps down to 32, while Y=45 gives addon 13, which is more than 8,
			// so addon becomes -3 and Y becomes 48.
			float addon=glyphPoint.Y % (Editor.EditorGridHeight * Editor.Zoom);
			if (addon>Editor.EditorGridHeight * Editor.Zoom/2f)
				addon-=Editor.EditorGridHeight * Editor.Zoom;
			glyphPoint=new Point(glyphPoint.X,glyphPoint.Y-(int)addon);

			// The anchor rectangle is the grid row just above the snapped point, as wide as the
			// glyph and one row high, with the popup placed at its bottom.
			SetAnchorSettings(
				new Rectangle(glyphPoint.X,glyphPoint.Y-
				(int)(EditingGlyph.Editor.EditorGridHeight*EditingGlyph.Editor.Zoom),
				(int)(EditingGlyph.GridWidth*EditingGlyph.Editor.Zoom),
				(int)(EditingGlyph.Editor.EditorGridHeight*EditingGlyph.Editor.Zoom)
				),
				RectAnchorPreferences.Bottom				
				);
		}

		private BaltieEditorControl editor;

		public BaltieEditorControl Editor
		{
			get { return editor; }
			set
			{ 
				if ( value != editor)
				{ 
					// Unhooks the old editor before the field is replaced, so it no longer
					// repositions this popup; a visible popup is asked to auto-hide first, which
					// ends the current edit.
					if (editor != null)
						editor.AutoScrollPositionChanged -= new EventHandler(EditorOnAutoScrollPositionChanged);

					if (this.Visible)
						InvokeAutoHideRequest();

					editor = value;
					if (editor != null)
					{
						editor.AutoScrollPositionChanged += new EventHandler(EditorOnAutoScrollPositionChanged);
						SetAnchorSettings(value);
					}
				}
			}
		}

		public virtual bool CanEdit(Glyph value)
		{
			return false;
		}

		public virtual void Close()
		{
			// Clears the glyph before hiding, so a later auto-hide request has no glyph to end.
			this.editingGlyph = null;
			this.Hide();
		}

		public virtual void ResetValue()
		{
		}

		protected override bool ProcessTabKey(bool forward)
		{
			return base.ProcessTabKey(forward);
		}

		private static Bitmap [] bitmaps=new Bitmap[8];
		/// <summary>
		/// Loads the eight frame bitmaps once, and every instance shares them.
		/// </summary>
		static ModalFormEditor()
		{
			Assembly assembly=Assembly.GetExecutingAssembly();
			
			bitmaps[0]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK0.bmp"),false);
			bitmaps[1]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK01.bmp"),false);
			bitmaps[2]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK03.bmp"),false);
			bitmaps[3]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK1.bmp"),false);
			bitmaps[4]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK12.bmp"),false);
			bitmaps[5]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK2.bmp"),false);
			bitmaps[6]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK23.bmp"),false);
			bitmaps[7]=ImageUtility.Bitmap32bppPArgbFromStream(assembly.GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.BK3.bmp"),false);
		}

		public ModalFormEditor()
		{
			ChildWindow=false;
			Font=Control.DefaultFont;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// In high-contrast mode the default back color is kept.
			if (!SystemInformation.HighContrast)
				BackColor=Color.FromArgb(255,150,0);

			KeyPreview=true;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Corners are drawn at natural size: index 0 top-left, 7 top-right, 5 bottom-right and
			// 3 bottom-left; the four edge strips 2, 6, 4 and 1 are stretched between them.
			e.Graphics.DrawImageUnscaled(bitmaps[0],0,0);
			e.Graphics.DrawImageUnscaled(bitmaps[7],ClientSize.Width-GridWidth,0);
			e.Graphics.DrawImageUnscaled(bitmaps[5],ClientSize.Width-GridWidth,ClientSize.Height-GridWidth);
			e.Graphics.DrawImageUnscaled(bitmaps[3],0,ClientSize.Height-GridWidth);

			e.Graphics.DrawImage(bitmaps[2],GridWidth,0,ClientSize.Width-2*GridWidth,GridSmall);
			e.Graphics.DrawImage(bitmaps[6],ClientSize.Width-GridSmall,GridWidth,GridSmall,ClientSize.Height-2*GridWidth);
			e.Graphics.DrawImage(bitmaps[4],GridWidth,ClientSize.Height-GridSmall,ClientSize.Width-2*GridWidth,GridSmall);
			e.Graphics.DrawImage(bitmaps[1],0,GridWidth,GridSmall,ClientSize.Height-2*GridWidth);

			base.OnPaintBackground (e);
		}

		

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyData==Keys.Escape)
			{
				// ResetValue runs while the glyph is still set, because Close clears it.
				this.ResetValue();
				this.Close();
				return;
			}
			base.OnKeyDown (e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			// Rebuilds the window region on every resize, because it depends on Width and Height;
			// the four lines cut small diagonal corners.
			using (System.Drawing.Drawing2D.GraphicsPath path=new System.Drawing.Drawing2D.GraphicsPath())
			{
				path.AddLine(2,0,Width-2,0);
				path.AddLine(Width,2,Width,Height-2-2);
				path.AddLine(Width-2-2,Height-1,2,Height-1);
				path.AddLine(0,Height-2-2,0,2);
				path.CloseAllFigures();
				this.Region=new Region(path);
			}
		}

		private void InitializeComponent()
		{
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ModalFormEditor";
			this.Size = new System.Drawing.Size(535, 436);
		}

		Size IUIEditorControl.Size
		{
			get
			{
				return this.Size;
			}
		}
	}
}
