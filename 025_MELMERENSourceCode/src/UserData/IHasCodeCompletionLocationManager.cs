/*
 * Internal contract for types exposing a CodeCompletionLocationManager through a read-only
 * property.
 */
namespace MELMEREN.SourceCode.UserData
{
	internal interface IHasCodeCompletionLocationManager
	{
		CodeCompletionLocationManager LocationManager { get; }
	}
}
