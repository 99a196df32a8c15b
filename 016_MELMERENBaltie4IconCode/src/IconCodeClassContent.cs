using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode {
	/// <summary>
	/// The icons of a class itself (its fields and their initial values), outside any method;
	/// its owner is an IconCodeClass, so the Class property throws for any other owner.
	/// </summary>
	public class IconCodeClassContent : IconCode {
		/// <summary>
		/// Supplies the updater that parses the icons as class members.
		/// </summary>
		protected override void CreateIconCodeUpdater() {
			updater = new IconCodeClassContentUpdater(this);
		}

		protected IconCodeClassContent(XmlLoaderInfo info) : base(info) { }

		#region Constructor
		public IconCodeClassContent(IconCodeClass owner) : base(owner) { }
		#endregion Constructor

		#region Properties
		public IconCodeClass Class {
			get { return (IconCodeClass)Owner; }
		}
		#endregion Properties
	}
}
