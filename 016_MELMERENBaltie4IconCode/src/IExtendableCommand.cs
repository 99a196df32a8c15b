using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon command with a bracketed argument form: when extended, the arguments follow it in
	/// round brackets and the tokenizer gives it its *EXT symbol.
	/// </summary>
	public interface IExtendableCommand
	{
		/// <summary>
		/// True when the command takes its arguments in brackets.
		/// </summary>
		BooleanValue IsExtended
		{
			get;
		}
	}
}
