/*
 * Loads the editor's shared graphics once, in the static constructor. It registers named bitmaps
 * with the IDE resource service, cuts embedded PNG strips into cells through ImageListEx, and
 * builds colors, a pen, icons and a tiled selection brush. Static properties hand out these
 * objects, and two of them are created lazily on first read. Because everything runs during type
 * initialization, a missing resource or a strip that does not divide into its cell size fails
 * there. Calling Initialize triggers that step early.
 */
using System.Drawing;
using System.Reflection;
using System.IO;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor {
	public class GraphicsTheme {
		/// <summary>
		/// Cells of the glyph strip (<see cref="ImageList"/>) the editor draws itself.
		/// </summary>
		public enum Image {
			Literal = 1021,
		}
		/// <summary>
		/// Has no body. Calling it runs the static constructor, so every resource below loads
		/// before first real use.
		/// </summary>
		public static void Initialize() {
		}
		static GraphicsTheme() {
			Assembly assem = Assembly.GetExecutingAssembly();
			IResourceService resSrv = (IResourceService)XServiceManager.Services.GetService(typeof(IResourceService));
			// Without a resource service the named bitmaps are skipped, but the strips, colors and
			// icons below still load.
			if(resSrv != null) {
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.EditorButton", assem,"MELMEREN.Baltie4.Editor.Images.EditorButton.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.EditorButtonPushed", assem,"MELMEREN.Baltie4.Editor.Images.EditorButtonPushed.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage", assem,"MELMEREN.Baltie4.Editor.Images.CancelImage.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.OKImage", assem,"MELMEREN.Baltie4.Editor.Images.OKImage.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.OKGrayImage", assem,"MELMEREN.Baltie4.Editor.Images.OKGrayImage.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.UpArrow", assem,"MELMEREN.Baltie4.Editor.Images.UpArrow.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.DownArrow", assem,"MELMEREN.Baltie4.Editor.Images.DownArrow.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.BraceParenthesis", assem,"MELMEREN.Baltie4.Editor.Images.BraceParenthesis.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.SquareBracketParenthesis", assem,"MELMEREN.Baltie4.Editor.Images.SquareBracketParenthesis.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.RoundBracketParenthesis", assem,"MELMEREN.Baltie4.Editor.Images.RoundBracketParenthesis.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.Arrow", assem,"MELMEREN.Baltie4.Editor.Images.Arrow.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.PredefinedConstants", assem,"MELMEREN.Baltie4.Editor.Images.PredefinedConstants.png");
				resSrv.AddBitmap("MELMEREN.Baltie4.Editor.Images.ArrowSmall", assem,"MELMEREN.Baltie4.Editor.Images.ArrowSmall.png");
				// The help button of the documentation popup; the IDE's icon-code project names it so.
				resSrv.AddBitmap("MELMEREN.Baltie4.Images.Help", assem,"MELMEREN.Baltie4.Editor.Images.Help.png");
				
			}
			// ImageListEx copies each cell into its own bitmap, so the using block can dispose the
			// source strip. The strip must divide evenly into 13x15 cells, or ImageListEx throws
			// during type initialization.
			using (Bitmap bitmap = LoadImage(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.ModelViewerStrip.png"))) {
				imageMissing = new ImageListEx(bitmap, new Size(13, 15));
			}
			
			//  Images   
			using (Bitmap bitmap = LoadImage(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.StandartGlyphs.png"))) {
				standartImages = new ImageListEx(bitmap, new Size(37, 27));
			}
			using (Bitmap bitmap = LoadImage(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.GlyphBackground.png"))) {
				background = new ImageListEx(bitmap, new Size(39,29));
			}
			extendedCommandBitmap = LoadImage(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.ExtendedCommand.png"));
			// Images returns a clone, so this is a separate copy of background cell 0.
			backgroundDefault = background.Images[0];
			// Colors
			darkDarkGray = Color.FromArgb(85, 85, 85);			
			darkDarkGrayPen = new Pen(darkDarkGray);
			// Icons
			icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.sgpbpr.ico"), 16, 16);
			iconBig = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.Editor.Images.sgpbpr.ico"), 32, 32);
			
			// Sets three pixels at (0,0), (2,1) and (1,2), one per row and column, so tiling this
			// 3x3 cell in the TextureBrush repeats them as scattered dots.
			Bitmap selectionBrushSourceBitmap = new Bitmap(3,3);
			selectionBrushSourceBitmap.SetPixel(0,0,darkDarkGray);
			selectionBrushSourceBitmap.SetPixel(2,1,darkDarkGray);
			selectionBrushSourceBitmap.SetPixel(1,2,darkDarkGray);
			selectionBrushSourceBitmap = MELMEREN.Windows.Forms.ImageUtility.Bitmap32bppPArgbMakeTransparent(selectionBrushSourceBitmap, Color.Black);
			selectionBrush = new TextureBrush(selectionBrushSourceBitmap);
			
			// These read cells 110 and 111 through ImageList, so standartImages must be loaded
			// earlier in this constructor.
			falseBitmap = ImageList.Images[110];
			trueBitmap = ImageList.Images[111];
		}
		private static Bitmap LoadImage(Stream stream) {
			return (Bitmap)MELMEREN.Windows.Forms.ImageUtility.FromStreamFast(stream);
		}

		public static Pen DarkDarkGrayPen { get { 
			return darkDarkGrayPen;
		}}

		public static Color DarkDarkGray { get {
			 return darkDarkGray;
		}}

		/// <summary>
		/// Created on first read from DarkGray, unlike the pen and brushes built in the static
		/// constructor.
		/// </summary>
		public static Brush DarkGrayBrush { get {
			if(darkGrayBrush == null)
				darkGrayBrush = new SolidBrush(DarkGray);
			return darkGrayBrush;
		}}
		public static Bitmap ExtendedCommandBitmap { get {
			return extendedCommandBitmap;
		}}
		public static Bitmap TrueBitmap { get { 
			return trueBitmap;
		}}
		public static Bitmap FalseBitmap { get { 
			return falseBitmap;
		}}
		/// <summary>
		/// Builds a new Color value on each read; DarkGrayBrush captures it only once.
		/// </summary>
		public static Color DarkGray { get {
			return Color.FromArgb(203,203,203);
		}}
		public static Brush SelectionBrush { get {
			return selectionBrush;
		}}
		public static System.Drawing.Image BackgroundDefault { get {
			return backgroundDefault;
		}}
		public static ImageListEx BackgroundImages { get {
			return GraphicsTheme.background;
		}}

		/// <summary>
		/// Cell 1 of the missing-image strip is cloned once on first read and cached after that.
		/// </summary>
		public static System.Drawing.Image ImageCannotBeLoaded { get {
			if(imageCannotBeLoaded == null) {
				imageCannotBeLoaded = ImageMissing.Images[1];
			}
			return imageCannotBeLoaded;
		}}
		public static ImageListEx ImageMissing { get {
			return imageMissing;
		}}

		public static ImageListEx ImageList { get {
			return standartImages;
		}}

		public static Icon AppFileIconSmall { get {
			return GraphicsTheme.icon;
		}}

		public static Icon AppFileIconBig { get {
			return GraphicsTheme.iconBig;
		}}

		private static ImageListEx standartImages;
	
		private static Bitmap extendedCommandBitmap;
		private static ImageListEx background;
		private static Bitmap trueBitmap;
		private static Bitmap falseBitmap;
		private static Brush selectionBrush;
		private static Color darkDarkGray;
		private static Pen darkDarkGrayPen;
		private static Brush darkGrayBrush;
		private static System.Drawing.Image imageCannotBeLoaded;
		private static System.Drawing.Image backgroundDefault;
		private static Icon icon;
		private static Icon iconBig;
		private static ImageListEx imageMissing;
	}
}
