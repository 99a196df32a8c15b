/*
 * Disposable highlighter over an assignable IText that exposes highlighted lines and a
 * LinesChanged event.
 */
namespace MELMEREN.TextDocument {
	using System;
		
	public interface IHighlightingDecorator : IDisposable, ISynchronized
	{
		IText Text {
			get;
			set;
		}

		IHighlightedLineCollection Lines {
			get;
		}
		
		event TextChangeEventHandler LinesChanged;
	}
}
