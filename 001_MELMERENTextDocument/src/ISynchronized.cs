/*
 * Exposes the reader-writer lock that an object is synchronized through.
 */
namespace MELMEREN.TextDocument {
	using MELMEREN.Threading;
	
	public interface ISynchronized
	{
		IReaderWriterLock SyncLock {
			get;
		}
	}
}
