/*
 * Links a DocumentErrorBar to a source of errors, with analyser start and finish events, a row
 * count and line navigation.
 */
using System;

namespace MELMEREN.IDE.Controls
{
	public interface IDocumentErrorBarExchanger
	{
		event EventHandler AnalyserStarted;
		event EventHandler AnalyserFinished;

		void NavigateLine(int line);
		int GetRowCount { get; }
		void GetErrors(DocumentErrorBar bar);
	}
}
