/*
 * Buffers writer macros in arrival order and writes them to a GeneratorWriter on Flush, then
 * clears the list so a second Flush writes nothing more. Dispose flushes to the writer given at
 * construction; an instance made with the parameterless constructor has none, so only an explicit
 * Flush writes its macros.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Collects writer macros of a container and writes them on flush.
	/// </summary>
	public class ContainerGenerator:IContainerGenerator, IDisposable
	{
		private List<IGeneratorWriterMacro> macros= new  List<IGeneratorWriterMacro>(4);
		private GeneratorWriter writer;
		public ContainerGenerator()
		{
		}
		public ContainerGenerator(GeneratorWriter writer)
		{
			if (writer== null)
			{
				throw new ArgumentNullException("writer");
			}
			this.writer= writer;
		}
		public void AddCustomMacro(IGeneratorWriterMacro macro)
		{
			macros.Add(macro);
		}
		public void Flush(GeneratorWriter writer)
		{
			if (writer== null)
			{
				throw new ArgumentNullException("writer");
			}
			foreach (IGeneratorWriterMacro macro in macros)
			{
				writer.Write(macro);
			}
			macros.Clear();
		}
		public void Dispose()
		{
			if (writer!= null) Flush(this.writer);
		}
	}
}
