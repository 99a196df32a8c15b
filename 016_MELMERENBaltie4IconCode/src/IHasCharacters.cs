namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// A code element that holds characters of its own (a class, a method).
	/// </summary>
	public interface IHasCharacters
	{
		/// <summary>
		/// The characters.
		/// </summary>
		CharacterCollection Characters
		{
			get;
		}
	}
}
