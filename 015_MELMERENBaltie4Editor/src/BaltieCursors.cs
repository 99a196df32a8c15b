/*
 * Loads custom mouse cursors from embedded resources on first request and keeps each one in a
 * static field for reuse. Each property checks its field for null, calls CreateCursor with a file
 * name under the Cursors resource folder, and stores the result, so later reads return the same
 * Cursor object.
 */
using System.Reflection;
using System.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor {
	public class BaltieCursors {

		/// <summary>
		/// Builds the resource name by appending the file name to the Cursors prefix; for
		/// "Hand.cur" the stream read is "MELMEREN.Baltie4.Editor.Cursors.Hand.cur".
		/// </summary>
		private static Cursor CreateCursor(string name) {
			return new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.Editor.Cursors."+name));
		}
		
		private static Cursor arrowCom;
		
		public static Cursor ArrowCom { get {
			if(arrowCom == null) {
				arrowCom = CreateCursor("ArrowCom.cur");
			}
			return arrowCom;
		}}

		private static Cursor handOpen;
		public static Cursor HandOpen { get {
			if(handOpen == null) {
				handOpen = CreateCursor("Hand.cur");
			}
			return handOpen;
		}}

		private static Cursor handHold;
		public static Cursor HandHold { get {
			if(handHold == null) {
				handHold = CreateCursor("HandHold.cur");
			}
			return handHold;
		}}

		private static Cursor handPlus;
		public static Cursor HandPlus { get {
			if(handPlus == null) {
				handPlus = CreateCursor("HandPlus.cur");
			}
			return handPlus;
		}}

		private static Cursor handShow;
		public static Cursor HandShow { get {
			if(handShow == null) {
				handShow = CreateCursor("HandShow.cur");
			}
			return handShow;
		}}

		private static Cursor zoom;
		public static Cursor Zoom { get {
			if(zoom == null) {
				zoom = CreateCursor("Zoom.cur");
			}
			return zoom;
		}}

		private static Cursor selectTile;
		public static Cursor SelectTile { get {
			if(selectTile == null) {
				selectTile = CreateCursor("ArrowNet.cur");
			}
			return selectTile;
		}}

		private static Cursor selectModel;
		/// <summary>
		/// SelectModel reads the same file as SelectTile but caches it in its own field, so the two
		/// properties return separate Cursor objects.
		/// </summary>
		public static Cursor SelectModel { get {
			if(selectModel == null) {
				selectModel = CreateCursor("ArrowNet.cur");
			}
			return selectModel;
		}}
		
		/// <summary>
		/// Returns the standard Windows Forms arrow rather than an embedded cursor, so nothing is
		/// cached for it.
		/// </summary>
		public static Cursor Arrow { get {
			return Cursors.Arrow;			
		}}
	}
}
