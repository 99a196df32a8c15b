namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon command that acts on a character (a Baltie sprite or model).
	/// </summary>
	public interface ICharacterCommand
	{
	}
}
