/*
 * Lockable group of markers tied to one Document.
 */
namespace MELMEREN.TextDocument {
	public interface IMarkerGroup : ISynchronized
	{
		Document Document {
			get;
		}
	}
}
