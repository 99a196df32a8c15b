namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon whose picture the user can replace with an image of his own.
	/// </summary>
	public interface IHasUserImage
	{
		/// <summary>
		/// Gets the number of the user's picture, or null for the command's own.
		/// </summary>
		MELMEREN.SourceCode.UserData.StringValue UserImage { get; }
	}
}
