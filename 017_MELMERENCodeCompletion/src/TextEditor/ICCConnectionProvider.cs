/*
 * Returns the connection for a global position and exposes a reader-writer lock.
 */
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.CodeCompletion.TextEditor
{
	public interface ICCConnectionProvider
	{
		IReaderWriterLock SyncLock { get; }
		ICCConnection GetConnection(TextCoordinates globalCoords);
	}
}
