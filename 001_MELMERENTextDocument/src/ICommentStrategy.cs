/*
 * Supplies a single string: the marker that begins a line comment.
 */
namespace MELMEREN.TextDocument {
	public interface ICommentStrategy
	{
		string LineComment {
			get;
		}
	}
}
