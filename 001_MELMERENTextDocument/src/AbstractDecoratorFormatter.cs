namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Base class for implementing an <see cref="IDecoratorFormatter"/>.
	/// </summary>
	public abstract class AbstractDecoratorFormatter : IDecoratorFormatter
	{
		/// <summary>
		/// Writes a line.
		/// </summary>
		public abstract void WriteLine();

		/// <summary>
		/// Writes a word.
		/// </summary>
		/// <param name="text">word</param>
		/// <param name="word">conifguration for word</param>
		public abstract void WriteWord(string text, TextColorConfiguration word);
	}
}
