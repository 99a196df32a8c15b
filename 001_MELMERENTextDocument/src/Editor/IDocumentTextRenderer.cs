/*
 * Text measuring, hit-testing and drawing that receive the painter as a parameter, mirroring the
 * painter's text methods. A highlighted word can supply this type as its custom renderer.
 */
namespace MELMEREN.TextDocument.Editor {
	public interface IDocumentTextRenderer
	{
		float MeasureTextWidth(IDocumentRendererPainter painter, float left, float top, string text, PainterTextConfiguration textConf);
		
		int ComputeCharacterAt(IDocumentRendererPainter painter, float left, float top, string text, PainterTextConfiguration textConf, float atWidth, bool snapToMiddle, out float fittedWidth);
		
		void DrawText(IDocumentRendererPainter painter, float left, float top, float width, float height, string text, PainterTextConfiguration textConf);
	}
}
