/*
 * Serves completion for a text area with its own coordinates, mapped to and from global ones by
 * ToConnectionCoordinates and FromConnectionCoordinates; queries take connection coordinates.
 * GetContext finds the object at a point, and the GetTextInfo methods report the active point,
 * base type expression and member prefix or current parameter span.
 */
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.CodeCompletion.TextEditor
{
	public interface ICCConnection
	{
		IReaderWriterLock SyncLock { get; }
		
		TextLocation ParentTextLocation { get; }
		TextCoordinates FromConnectionCoordinates(TextCoordinates connCoords);
		TextCoordinates ToConnectionCoordinates(TextCoordinates globalCoords);
		
		ICodeCompletionObject GetContext(TextCoordinates connCoords, out TextCoordinates contextCoords);

		void GetTextInfoMembers(TextCoordinates connCoords,
								out CCActivePoint activePoint,
								out TextCoordinates activeConnCoords,
								out TypeExpression baseTypeExpression,
								out string currentMemberPrefix);
		
		void GetTextInfoParameters(TextCoordinates connCoords,
								   out CCActivePoint activePoint,
								   out TextCoordinates activeStartConnCoords, out TextCoordinates activeEndConnCoords,
								   out TypeExpression baseTypeExpression,
								   out int currentParameterIndex, out TextCoordinates curParStartConnCoords, out TextCoordinates curParEndConnCoords);
	}
}
