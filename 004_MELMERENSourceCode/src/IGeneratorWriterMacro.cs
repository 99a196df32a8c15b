using System.Text;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode {
	/// <summary>
	/// A interface describing a macro for <code>GeneratorWriter</code>. It must be able
	/// to write the output and to convert itself to a default output <code>string</code>.
	/// </summary>
	public interface IGeneratorWriterMacro {
		/// <summary>
		/// Calls a call back to the actual generator to write the macro.
		/// </summary>
		/// <param name="writer">The generator which inserts the macro.</param>
		void Write(GeneratorWriter writer);

		/// <summary>
		/// Prints the macro into a <code>StringBuilder</code>, in a format which is language
		/// dependend.
		/// </summary>
		/// <param name="sb">The <code>Stringbuilder</code> to add the <code>string</code>
		/// version of the macro.</param>
		/// <param name="language">The generating language.</param>
		void Write(System.Text.StringBuilder sb, ILanguage language);
	}
}
