/*
 * Factory that creates one clipboard instance bound to a given DocumentController.
 */
namespace MELMEREN.TextDocument {
	public interface IClipboardController
	{
		IClipboardControllerInstance CreateInstance(DocumentController controller);
	}
}
