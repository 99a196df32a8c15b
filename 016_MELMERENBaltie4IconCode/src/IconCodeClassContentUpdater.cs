namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An updater of an Baltie class content (entity members as fields,
	/// properties and methods).
	/// </summary>
	/// <seealso cref="IconCodeUpdater"/>
	public class IconCodeClassContentUpdater : IconCodeUpdater
	{
		public IconCodeClassContentUpdater(IconCodeClassContent iconCode)
			: base(iconCode)
		{
		}

		/// <summary>
		/// Makes the parse treat the code as class members rather than statements.
		/// </summary>
		protected override bool IsClassContent
		{
			get
			{
				return true;
			}
		}
	}
}
