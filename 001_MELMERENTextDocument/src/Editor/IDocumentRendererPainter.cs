/*
 * Contract for a disposable drawing surface that works on a GDI+ Graphics. Acquire and Release
 * each take a Graphics, and Acquired reports the current state. The surface is positioned with
 * canvas and coordinate origins and an optional clip rectangle, and configured through font, tab
 * stop factor and extra line spacing. It reports font metrics and FontChanged, and measures,
 * hit-tests and draws text, backgrounds, frames, wave lines and images.
 */
namespace MELMEREN.TextDocument.Editor {
	using System;
	using System.Drawing;
	
	public interface IDocumentRendererPainter : IDisposable
	{
		DocumentRendererPainterProperties Properties {
			get;
		}
		
		void Acquire(Graphics graphics);
		
		void Release(Graphics graphics);
		
		bool Acquired {
			get;
		}
		
		void SetCanvasOrigin(float canvasOriginX, float canvasOriginY);
		
		void SetCoordinateOrigin(float originX, float originY);
		
		void SetClipRectangle(Rectangle clipRectangle);
		
		void SetClipRectangle();
		
		float TabStopFactor {
			get;
			set;
		}
		
		float ExtraLineSpacing {
			get;
			set;
		}
		
		Font Font {
			get;
			set;
		}
		
		float LineHeight {
			get;
		}

		float SpaceWidth {
			get;
		}
		
		float EmWidth {
			get;
		}
		
		void DrawBackground(float left, float top, float width, float height, Color color);
		
		void DrawFrame(float left, float top, float width, float height, Color frameColor, Color backColor);

		float MeasureTextWidth(float left, float top, string text, PainterTextConfiguration textConf);
		
		/// <summary>
		/// Hit-testing maps the horizontal offset atWidth within text to an int character index,
		/// with snapToMiddle passed as a choice. The width that fits is returned through
		/// fittedWidth.
		/// </summary>
		int ComputeCharacterAt(float left, float top, string text, PainterTextConfiguration textConf, float atWidth, bool snapToMiddle, out float fittedWidth);
		
		void DrawText(float left, float top, string text, PainterTextConfiguration textConf);
		
		void DrawWaveLine(float left, float lineTop, float width, Color color);
		
		void DrawImage(float left, float top, float width, float height, Image image, Color tintColor);
		
		event EventHandler FontChanged;
	}
}
