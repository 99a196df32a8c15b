/*
 * Declares an output listener: a TextWriter to write to, its settings, and a method that returns
 * the output as a string.
 */
using System.IO;

namespace MELMEREN.IDE.Debugger
{
	public interface IOutputListener
	{		
		TextWriter OutputWriter { get; }

		OutputListenerSettings Settings { get; }
		
		string FormatOutput();
	}
}
