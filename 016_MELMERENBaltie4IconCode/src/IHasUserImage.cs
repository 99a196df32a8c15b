namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon whose picture the user can replace with an image of his own.
	/// </summary>
	public interface IHasUserImage
	{
	}
}
