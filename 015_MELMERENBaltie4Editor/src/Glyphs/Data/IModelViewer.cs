/*
 * Declares a viewer activated with a drag-drop controller and a callback that receives a model
 * name, optionally with an object to highlight.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public delegate void ModelViewerCallback(string modelName);

    public interface IModelViewer {
        void Activate(SimpleDragDropController dragDropController, ModelViewerCallback callback, bool moveCursor);

        void Activate(SimpleDragDropController dragDropController, ModelViewerCallback callback, bool moveCursor, object highlightedObject);
    }
}
