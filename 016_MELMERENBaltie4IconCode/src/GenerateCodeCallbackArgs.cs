/*
 * Event arguments for a code-generation callback that bundle the icon-code context, the generator
 * writer and an optional extra argument. All three are readonly and fixed at construction, and the
 * two-argument constructor leaves Argument null.
 */
using System;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents event args for generate callback.
	/// </summary>
	public class GenerateCodeCallbackArgs : EventArgs
	{
		public readonly IconCodeContext Context;

		public readonly GeneratorWriter Writer;

		public readonly object Argument;

		public GenerateCodeCallbackArgs(IconCodeContext context, GeneratorWriter writer):
			this(context, writer, null)
		{	
		}

		public GenerateCodeCallbackArgs(IconCodeContext context, GeneratorWriter writer, object argument)
		{
			this.Context = context;
			this.Writer = writer;
			this.Argument = argument;
		}
	}
}
