namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon that decides itself whether the editor may underline it (for errors).
	/// </summary>
	public interface ICustomUnderlineable
	{
		/// <summary>
		/// False when the icon is never underlined.
		/// </summary>
		bool IsUnderlineable
		{
			get;
		}
	}
}
