/*
 * Represents a method header in icon code as an IconCode whose owner is the IconMethod it belongs
 * to. It plugs in an IconMethodHeaderUpdater as its updater.
 */
using MELMEREN.Localization;
using MELMEREN.XUtility;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;
using MELMEREN.SourceCode;
using MELMEREN.CodeCompletion;
using MELMEREN.CSharpParser;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.IconCode {
	public class IconMethodHeader : IconCode {
		/// <summary>
		/// Overrides the factory hook so that the updater is the header-specific one bound to this
		/// instance.
		/// </summary>
		protected override void CreateIconCodeUpdater() {
			updater = new IconMethodHeaderUpdater(this);
		}

		protected IconMethodHeader(XmlLoaderInfo info) : base(info) { }

		#region Constructor
		public IconMethodHeader(IconMethod method) : base(method) { }
		#endregion Constructor

		#region Properties
		/// <summary>
		/// The cast throws if the owner is not an IconMethod.
		/// </summary>
		public IconMethod Method {
			get { return (IconMethod)Owner; }
		}
		#endregion Properties
	}
}
