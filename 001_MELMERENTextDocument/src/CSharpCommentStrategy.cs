namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Represents a comment strategy for C#.
	/// </summary>
	public sealed class CSharpCommentStrategy : ICommentStrategy
	{
		/// <summary>
		/// The private constructor keeps Instance the only object, so comparing strategies by
		/// reference holds.
		/// </summary>
		private CSharpCommentStrategy() {}


		/// <summary>
		/// A single line comment starts with "//".
		/// </summary>
		public string LineComment { get { return "//"; } }


		/// <summary>
		/// The only instance of the strategy.
		/// </summary>
		public static readonly CSharpCommentStrategy Instance = new CSharpCommentStrategy();
	}
}
