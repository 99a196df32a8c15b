#region Using directives

using System;
using System.Text;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Runtime.CompilerServices;

using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

#endregion

namespace MELMEREN.SourceCode
{
	public class GeneratorWriter: IDisposable
	{
		public const string ConditionalGenerateLineDirective = "ConditionalGenerateLineDirective";

		public static readonly IGeneratorWriterMacro Empty = new __EmptyMacro();
		/// <summary>
		/// Writes a line break only if WriteLine(true) left one pending; otherwise it has no
		/// effect, and it adds nothing to a StringBuilder.
		/// </summary>
		public static readonly IGeneratorWriterMacro FlushNL = new __FlushNLMacro();
		
		[Obsolete("Use GetOpenScope")]
		public static readonly IGeneratorScopeWriterMacro OpenBrace = new __OpenBraceMacro( ScopeType.Unknown );
		[Obsolete("Use OpenScopeNestedBlock")]
		public static readonly IGeneratorScopeWriterMacro OpenBraceNestedBlock = new __OpenBraceNestedBlockMacro( ScopeType.Unknown );

		public static readonly IGeneratorWriterMacro Directive_LineHidden = new __DebuggerLineHidden();
		public static readonly IGeneratorWriterMacro Directive_LineDefault = new __DebuggerLineDefault();
		public static readonly IGeneratorWriterMacro Directive_DisableUnreachableCodeWarning = new __PragmaDisableWarning( 162 );
		public static readonly IGeneratorWriterMacro Directive_RestoreUnreachableCodeWarning = new __PragmaRestoreWarning( 162 );
		public static readonly IGeneratorWriterMacro Directive_DisableNeverUsedsWarning = new __PragmaDisableWarning( 67, 168, 169, 219 );
		public static readonly IGeneratorWriterMacro Directive_RestoreNeverUsedsWarning = new __PragmaRestoreWarning( 67, 168, 169, 219 );

		[Obsolete("Use GetCloseScope")]
		public static readonly IGeneratorScopeWriterMacro CloseBrace = new __CloseBraceMacro( false, ScopeType.Unknown );
		[Obsolete("Use GetCloseScopeAndNL")]
		public static readonly IGeneratorScopeWriterMacro CloseBraceAndNL = new __CloseBraceMacro( true, ScopeType.Unknown );
		
		/// <summary>
		/// Each call creates a new macro; its constructor rejects a null file name and a line
		/// number below 1.
		/// </summary>
		public static IGeneratorWriterMacro Directive_LineExternal( string fileName, int logicalLineNumber )
		{
			return new __DebuggerLineExternal( fileName, logicalLineNumber );
		}

		/// <summary>
		/// Both end an unfinished line first and then move the indent one level in or out; the
		/// Indent setter keeps the level from going below zero.
		/// </summary>
		public static readonly IGeneratorWriterMacro IndentIncrease = new __IndentMacro( true );
		public static readonly IGeneratorWriterMacro IndentDecrease = new __IndentMacro( false );
		
		private MELMEREN.SourceCode.Languages.ILanguage language;
		/// <summary>
		/// Indent depth in levels, not characters; the setter keeps it at zero or above.
		/// </summary>
		private int indent;
		/// <summary>
		/// Cached spaces written at the start of each line: indent times the style's IndentSize, or
		/// empty while indenting is off. For example, indent 3 with IndentSize 2 gives six spaces.
		/// </summary>
		private string indentString;
		private Location location;
		private bool indenting = true;
		/// <summary>
		/// Set by WriteLine(true). The next Write, WriteLine or flush emits the break first, so
		/// indent changes made in between already apply to the new line.
		/// </summary>
		private bool newLinePostponed;
		/// <summary>
		/// True from a line break until the indent string is written, so indentation is written
		/// once per line and only when text follows.
		/// </summary>
		private bool isToIndent = true;
		/// <summary>
		/// True after a line break until any raw text is written; the newline macros use it to
		/// avoid adding a second break.
		/// </summary>
		private bool afterEOL = true;
		private TextWriter outWriter;
		private ICodeStyleService codeStyle = NullCodeStyle.Instance;
		/// <summary>
		/// Innermost open span from BeginObject; each span links to its enclosing one.
		/// </summary>
		private CodeLocation objectCodeLocation;
		private CodeLocation topMostLocation;
		/// <summary>
		/// Used as a set: keys are variable names and values are always null. It is created on the
		/// first add.
		/// </summary>
		private Hashtable conditionalVariables;

		/// <summary>
		/// Always ends the line, so it gives a blank line when the current line is empty; a pending
		/// break is written first, which makes this a second break.
		/// </summary>
		public static readonly IGeneratorWriterMacro NL = new __NLMacro();

		/// <summary>
		/// Ends the line only when text was written since the last break and no break is pending.
		/// For a StringBuilder it checks whether the buffer already ends with Environment.NewLine.
		/// </summary>
		public static readonly IGeneratorWriterMacro NLIfNotYet = new __NLIfNotYetMacro();

		/// <summary>
		/// Returns a macro that puts text at the start of a line and pads it to the current indent
		/// width, so the next text follows on the same line.
		/// </summary>
		public static IGeneratorWriterMacro IndentPlaceText( string text )
		{
			return new __IndentPlaceText( text );
		}

		#region __EmptyMacro

		private class __EmptyMacro : IGeneratorWriterMacro
		{
			public void Write( GeneratorWriter writer, ParenthesisLayoutStyle style )
			{
			}

			public void Write( GeneratorWriter writer )
			{
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
			}
		}

		#endregion

		#region __FlushNLMacro

		private class __FlushNLMacro : IGeneratorWriterMacro
		{
			public void Write( GeneratorWriter writer, ParenthesisLayoutStyle style )
			{
				writer.WriteLinePostponed();
			}

			public void Write( GeneratorWriter writer )
			{
				writer.WriteLinePostponed();
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
			}
		}

		#endregion

		#region __OpenBraceMacro

		private class __OpenBraceMacro: IGeneratorScopeWriterMacro
		{
			private ScopeType scopeType;

			public __OpenBraceMacro( ScopeType scopeType )
			{
				this.scopeType = scopeType;
			}

			/// <summary>
			/// Maps the first matching flag, checked in this order, to an offset of 1 to 4, or 0
			/// when none is set. The offset counts spaces when the brace ends a line, and indent
			/// levels when the brace stands on its own line.
			/// </summary>
			private int GetIndent( ParenthesisLayoutStyle style )
			{
				int value = (int) style;
				if( ( value & (int) ParenthesisLayoutStyle.AATwo ) != 0 ) return 1;
				if( ( value & (int) ParenthesisLayoutStyle.ATwo ) != 0 ) return 2;
				if( ( value & (int) ParenthesisLayoutStyle.Two ) != 0 ) return 3;
				if( ( value & (int) ParenthesisLayoutStyle.TwoT ) != 0 ) return 4;
				return 0;
			}

			public void Write( GeneratorWriter writer, ParenthesisLayoutStyle style )
			{
				Write( writer, style, this.scopeType );
			}

			public void Write( GeneratorWriter writer, ParenthesisLayoutStyle style, ScopeType scopeType )
			{
				// Brace at end of line: the offset in spaces goes before it, and the break after
				// it is postponed so the raised indent applies to the next line. For example,
				// offset 1 writes one space, then the formatted open scope.
				if( ( style & ParenthesisLayoutStyle.AtEndOfLine ) != 0 )
				{
					int indent = GetIndent( style );
					if( indent != 0 )
						writer.Write( new string(' ', indent) );
					writer.WriteLine( writer.Language.CreateFormatter().FormatOpenScope( scopeType ), true );
					writer.Indent ++;
					return;
				}
				else
				{
					// On its own line the brace takes the style offset as indent. The offset is
					// removed again after the brace, so the body is one level in from the base,
					// as the close macro expects.
					writer.Indent += GetIndent( style );
					// This always ends the current line, even an empty one, so the brace starts a
					// line of its own.
					writer.WriteLine();
					writer.WriteLine( writer.Language.CreateFormatter().FormatOpenScope( scopeType ), true );
					writer.Indent -= GetIndent( style );
					writer.Indent ++;
				}
			}

			public virtual void Write( GeneratorWriter writer )
			{
				this.Write( writer, scopeType );
			}

			public virtual void Write( GeneratorWriter writer, ScopeType scopeType )
			{
				// Without an explicit style, the code style's BracesLayout.Other decides; the
				// default style gives end of line with the AATwo flag.
				this.Write( writer, writer.CodeStyle.BracesLayout.Other, scopeType );
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				this.Write( sb, language, this.scopeType );
			}

			/// <summary>
			/// The StringBuilder path ignores layout and indentation and appends only the formatted
			/// open scope.
			/// </summary>
			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language, ScopeType scopeType )
			{
				sb.Append( language.CreateFormatter().FormatOpenScope( scopeType ) );
			}
		}

		#endregion

		#region __OpenBraceNestedBlockMacro

		private class __OpenBraceNestedBlockMacro: __OpenBraceMacro
		{
			public __OpenBraceNestedBlockMacro( ScopeType scopeType ) : base( scopeType )
			{
			}

			/// <summary>
			/// Forces a style holding only AtEndOfLine, whatever the code style says, so the brace
			/// stays on the line of the preceding text.
			/// </summary>
			public override void Write( GeneratorWriter writer, ScopeType scopeType )
			{
				this.Write( writer, ParenthesisLayoutStyle.AtEndOfLine, scopeType );
			}
		}

		#endregion

		#region __PragmaDisableWarning

		private class __PragmaDisableWarning : IGeneratorWriterMacro
		{
			int[] warningId;

			/// <summary>
			/// An empty list is rejected too, with the same ArgumentNullException.
			/// </summary>
			public __PragmaDisableWarning( params int[] warningId )
			{
				if( warningId == null || warningId.Length == 0 )
					throw new ArgumentNullException("warningId");

				this.warningId = warningId;
			}
			
			public void Write( GeneratorWriter writer )
			{
				// The writer path emits nothing unless the directive variable was added; the
				// StringBuilder path below does not check it.
				if( writer.IsConditionalVariableDefined( ConditionalGenerateLineDirective ) )
				{
					// The directive gets its own line: a break is written unconditionally before
					// and after it.
					GeneratorWriter.NL.Write( writer );
			
					// Indent is set to 0 so the directive starts in column 1, then restored; each
					// assignment rebuilds the indent string.
					int indent = writer.Indent;
					writer.Indent = 0;

					// Languages other than the C# instance get only the two line breaks.
					if( writer.Language == LanguageManager.CSharpLanguage )
					{
						if( typeof( object ).Assembly.GetName(false).Version.Major != 1 ) // .Net 1.0/1.1 don't supports pragma
						{
							writer.Write( "#pragma warning disable " );
							for( int i = 0; i < this.warningId.Length; i ++ )
							{
								if( i != 0 )
									writer.Write( "," );

								writer.Write( LanguageManager.CSharpLanguage.CreateFormatter().FormatValue( this.warningId[i] ) );
							}
						}
					}

					writer.Indent = indent;

					GeneratorWriter.NL.Write( writer );
				}
			}

			void IGeneratorWriterMacro.Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				// Same text as the writer path but without indentation, gating or the C# check on
				// a writer, and the surrounding breaks are Environment.NewLine.
				GeneratorWriter.NL.Write( sb, language );

				if( language == LanguageManager.CSharpLanguage )
				{
					if( typeof( object ).Assembly.GetName(false).Version.Major != 1 ) // .Net 1.0/1.1 don't supports pragma
					{
						sb.Append( "#pragma warning disable " );
				
						for( int i = 0; i < this.warningId.Length; i ++ )
						{
							if( i != 0 )
								sb.Append( "," );
				
							sb.Append( LanguageManager.CSharpLanguage.CreateFormatter().FormatValue( this.warningId[i] ) );
						}
					}
				}
				
				GeneratorWriter.NL.Write( sb, language );
			}
		}

		#endregion

		#region __PragmaRestoreWarning

		private class __PragmaRestoreWarning : IGeneratorWriterMacro
		{
			int[] warningId;

			public __PragmaRestoreWarning( params int[] warningId )
			{
				if( warningId == null || warningId.Length == 0 )
					throw new ArgumentNullException("warningId");

				this.warningId = warningId;
			}
			
			/// <summary>
			/// Mirrors the disable macro with the restore keyword; the same gating, column and
			/// separator rules apply.
			/// </summary>
			public void Write( GeneratorWriter writer )
			{
				if( writer.IsConditionalVariableDefined( ConditionalGenerateLineDirective ) )
				{
					GeneratorWriter.NL.Write( writer );
			
					int indent = writer.Indent;
					writer.Indent = 0;

					if( writer.Language == LanguageManager.CSharpLanguage )
					{
						if( typeof( object ).Assembly.GetName(false).Version.Major != 1 ) // .Net 1.0/1.1 don't supports pragma
						{
							writer.Write( "#pragma warning restore " );
							for( int i = 0; i < this.warningId.Length; i ++ )
							{
								if( i != 0 )
									writer.Write( "," );

								writer.Write( LanguageManager.CSharpLanguage.CreateFormatter().FormatValue( this.warningId[i] ) );
							}
						}
					}
			
					writer.Indent = indent;

					GeneratorWriter.NL.Write( writer );
				}
			}

			void IGeneratorWriterMacro.Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				GeneratorWriter.NL.Write( sb, language );

				if( language == LanguageManager.CSharpLanguage )
				{
					if( typeof( object ).Assembly.GetName(false).Version.Major != 1 ) // .Net 1.0/1.1 don't supports pragma
					{
						sb.Append( "#pragma warning restore " );
				
						for( int i = 0; i < this.warningId.Length; i ++ )
						{
							if( i != 0 )
								sb.Append( "," );
				
							sb.Append( LanguageManager.CSharpLanguage.CreateFormatter().FormatValue( this.warningId[i] ) );
						}
					}
				}
				
				GeneratorWriter.NL.Write( sb, language );
			}
		}

		#endregion

		#region __DebuggerLineExternal

		private class __DebuggerLineExternal : IGeneratorWriterMacro
		{
			private readonly string fileName;
			private readonly int logicalLineNumber;

			/// <summary>
			/// The line number must be 1 or more; zero and negative values throw.
			/// </summary>
			public __DebuggerLineExternal( string fileName, int logicalLineNumber )
			{
				if( fileName == null )
					throw new ArgumentNullException( "fileName" );

				if( logicalLineNumber <= 0 )
					throw new ArgumentOutOfRangeException( "logicalLineNumber" );

				this.fileName = fileName;
				this.logicalLineNumber = logicalLineNumber;
			}

			public void Write( GeneratorWriter writer )
			{
				if( writer.IsConditionalVariableDefined( ConditionalGenerateLineDirective ) )
				{
					GeneratorWriter.NLIfNotYet.Write( writer );
			
					int indent = writer.Indent;
					writer.Indent = 0;

					if( writer.Language == LanguageManager.CSharpLanguage )
						writer.Write( string.Format( CultureInfo.InvariantCulture, "#line {0} \"{1}\"", logicalLineNumber, fileName ) );
					else if( writer.Language == LanguageManager.VisualBasicLanguage )
						writer.Write( string.Format( CultureInfo.InvariantCulture, "#ExternalSource(\"{1}\",{0})", logicalLineNumber, fileName ) );

					writer.Indent = indent;

					GeneratorWriter.NL.Write( writer );
				}
			}

			void IGeneratorWriterMacro.Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				// The StringBuilder path writes the directive whether or not the directive
				// variable is set.
				GeneratorWriter.NLIfNotYet.Write( sb, language );

				if( language == LanguageManager.CSharpLanguage )
					sb.AppendFormat( CultureInfo.InvariantCulture, "#line {0} \"{1}\"", logicalLineNumber, fileName );
				else if( language == LanguageManager.VisualBasicLanguage )
					sb.AppendFormat( CultureInfo.InvariantCulture, "#ExternalSource(\"{1}\",{0})", logicalLineNumber, fileName );
				
				GeneratorWriter.NL.Write( sb, language );
			}
		}

		#endregion

		#region __DebuggerLineHidden

		private class __DebuggerLineHidden : IGeneratorWriterMacro
		{
			public void Write( GeneratorWriter writer )
			{
				if( writer.IsConditionalVariableDefined( ConditionalGenerateLineDirective ) )
				{
					GeneratorWriter.NLIfNotYet.Write( writer );
			
					int indent = writer.Indent;
					writer.Indent = 0;

					if( writer.Language == LanguageManager.CSharpLanguage )
						writer.Write( "#line hidden" );
					else if( writer.Language == LanguageManager.VisualBasicLanguage )
						writer.Write( "#ExternalSource(\"\",0)" );

					writer.Indent = indent;

					GeneratorWriter.NL.Write( writer );
				}
			}

			void IGeneratorWriterMacro.Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				GeneratorWriter.NLIfNotYet.Write( sb, language );

				if( language == LanguageManager.CSharpLanguage )
					sb.Append( "#line hidden" );
				else if( language == LanguageManager.VisualBasicLanguage )
					sb.Append( "#ExternalSource(\"\",0)" );

				GeneratorWriter.NL.Write( sb, language );
			}
		}

		#endregion

		#region __DebuggerLineDefault

		/// <summary>
		/// Ends a hidden or external block: '#line default' in C#, '#End ExternalSource' in Visual
		/// Basic.
		/// </summary>
		private class __DebuggerLineDefault : IGeneratorWriterMacro
		{
			public void Write( GeneratorWriter writer )
			{
				if( writer.IsConditionalVariableDefined( ConditionalGenerateLineDirective ) )
				{
					GeneratorWriter.NLIfNotYet.Write( writer );
			
					int indent = writer.Indent;
					writer.Indent = 0;

					if( writer.Language == LanguageManager.CSharpLanguage )
						writer.Write( "#line default" );
					else if( writer.Language == LanguageManager.VisualBasicLanguage )
						writer.Write( "#End ExternalSource" );

					writer.Indent = indent;

					GeneratorWriter.NL.Write( writer );
				}
			}

			void IGeneratorWriterMacro.Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				GeneratorWriter.NLIfNotYet.Write( sb, language );

				if( language == LanguageManager.CSharpLanguage )
					sb.Append( "#line default" );
				else if( language == LanguageManager.VisualBasicLanguage )
					sb.Append( "#End ExternalSource" );

				GeneratorWriter.NL.Write( sb, language );
			}
		}

		#endregion

		#region __CloseBraceMacro

		private class __CloseBraceMacro: IGeneratorScopeWriterMacro
		{
			private bool withNewLine;
			private ScopeType scopeType;

			public __CloseBraceMacro( bool withNewLine, ScopeType scopeType )
			{
				this.withNewLine = withNewLine;
				this.scopeType = scopeType;
			}

			/// <summary>
			/// Same offset scheme as the open brace, using the closing flags; here the offset
			/// always counts indent levels.
			/// </summary>
			private int GetIndent( ParenthesisLayoutStyle style )
			{
				int value = (int) style;
				if( ( value & (int) ParenthesisLayoutStyle.TATwo ) != 0 ) return 1;
				if( ( value & (int) ParenthesisLayoutStyle.TTwo ) != 0 ) return 2;
				if( ( value & (int) ParenthesisLayoutStyle.ToTwo ) != 0 ) return 3;
				if( ( value & (int) ParenthesisLayoutStyle.ToTwoT ) != 0 ) return 4;
				return 0;
			}

			public void Write( GeneratorWriter writer, ParenthesisLayoutStyle style )
			{
				Write( writer, style, this.scopeType );
			}

			public void Write( GeneratorWriter writer, ParenthesisLayoutStyle style, ScopeType scopeType )
			{
				int indent = GetIndent( style );
				// The body is one level in, so adding offset minus one puts the brace at base plus
				// offset, and subtracting the offset afterwards leaves the base. For example, a
				// body at level 3 with offset 0 writes the brace at level 2 and stays there; with
				// offset 2 it writes at level 4 and drops back to 2.
				writer.Indent += indent - 1;
				// The brace needs its own line. The line is ended only if it holds text and no
				// break is pending, since the next Write emits a pending break anyway.
				if( !writer.AfterEOL && !writer.newLinePostponed )
					writer.WriteLine();

				// This ends the line at once rather than postponing the break, so following text
				// starts a new line at the base indent.
				if( withNewLine )
				{
					writer.WriteLine( writer.Language.CreateFormatter().FormatCloseScope( scopeType ) );
				}
				else
				{
					writer.Write( writer.Language.CreateFormatter().FormatCloseScope( scopeType ) );
				}
				writer.Indent -= indent;
			}

			public void Write( GeneratorWriter writer, ScopeType scopeType )
			{
				this.Write( writer, writer.CodeStyle.BracesLayout.Other, scopeType );
			}

			public void Write( GeneratorWriter writer )
			{
				this.Write( writer, writer.CodeStyle.BracesLayout.Other, this.scopeType );
			}
			
			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language, ScopeType scopeType )
			{
				sb.Append( language.CreateFormatter().FormatCloseScope( scopeType ) );
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				sb.Append( language.CreateFormatter().FormatCloseScope( this.scopeType ) );
			}
		}
		
		#endregion

		#region __IndentMacro
		
		private class __IndentMacro: IGeneratorWriterMacro
		{
			private bool open;

			public __IndentMacro( bool open )
			{
				this.open = open;
			}

			public void Write( GeneratorWriter writer )
			{
				// A line already holding text is ended first, so the new indent applies only to
				// lines not yet started.
				if( !writer.AfterEOL )
					writer.WriteLine();
				
				if( open )
				{
					writer.Indent ++;
				}
				else
				{
					writer.Indent --;
				}
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				// A StringBuilder has no indentation, so the macro leaves only a separating space.
				sb.Append( ' ' );
			}
		}
		
		#endregion

		#region __NLMacro

		private class __NLMacro: IGeneratorWriterMacro
		{
			public void Write( GeneratorWriter writer )
			{
				writer.WriteLine();
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				sb.Append( Environment.NewLine );
			}
		}

		#endregion

		#region __NLIfNotYetMacro

		private class __NLIfNotYetMacro: IGeneratorWriterMacro
		{
			public void Write( GeneratorWriter writer )
			{
				if( !writer.AfterEOL && !writer.newLinePostponed )
					writer.WriteLine();
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				// A buffer shorter than Environment.NewLine, including an empty one, counts as not
				// ending in a newline and gets one appended.
				int nlLen = Environment.NewLine.Length;
				if( sb.Length < nlLen || sb.ToString( sb.Length - nlLen, nlLen ) != Environment.NewLine )
					sb.Append( Environment.NewLine );
			}
		}

		#endregion

		#region __IndentPlaceText

		private class __IndentPlaceText: IGeneratorWriterMacro
		{
			private readonly string text;
	
			public __IndentPlaceText( string text )
			{
				if( text == null )
					throw new ArgumentNullException("text");

				// Tabs become single spaces, so the text length equals its width when compared
				// with the indent string.
				this.text = text.Replace( '\t', ' ' );
			}

			public void Write( GeneratorWriter writer )
			{
				// Starts on a fresh line, so the text takes the place where the indent would go.
				GeneratorWriter.NLIfNotYet.Write( writer );
		
				string text = this.text;
				int pos = text.IndexOf('\n');
				if( pos == 0 && text.Length == 1 )
				{
					// eol
					writer.OutputNewLine();
				}
				else if( pos >= 0 )
				{
					int start = 0;
					while( pos >= 0 )
					{
						// Lines are written raw, with no indent string before them, and a carriage
						// return before each line feed is dropped.
						writer.__WriteRaw( text.Substring( start, ( pos > 0 && this.text[pos-1] == '\r' ? pos-1 : pos ) - start ) );
						writer.OutputNewLine();
						start = pos + 1;
						pos = this.text.IndexOf('\n', start);
					}

					// Only the text after the last line feed counts toward the width below; when
					// the text ends with a line feed, that width is zero.
					if( start < text.Length )
					{
						text = text.Substring( start );
						writer.__WriteRaw( text );
					}
					else
					{
						text = string.Empty;
					}
				}
				else
				{
					writer.__WriteRaw( text );
				}

				// Pads with spaces so the next output starts at the indent column, then clears
				// isToIndent so the indent string is not added again. For example, an 8-space
				// indent and '// x' add 4 spaces. A 10-character text is wider than the indent, so
				// the line is ended instead and the next text starts indented on a new line.
				int diff = writer.indentString.Length - text.Length;
				if( diff < 0 )
				{
					GeneratorWriter.NLIfNotYet.Write( writer );
					return;
				}
				else if( diff > 0 )
				{
					writer.__WriteRaw( new string(' ', diff) );
				}

				writer.isToIndent = false;
			}

			public void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language )
			{
				// The StringBuilder path puts the unpadded text on a line of its own.
				GeneratorWriter.NLIfNotYet.Write( sb, language );

				sb.Append( this.text );

				GeneratorWriter.NLIfNotYet.Write( sb, language );
			}
		}

		#endregion

		/// <summary>
		/// Scope macros can also write a ScopeType other than the one they were built with.
		/// </summary>
		public interface IGeneratorScopeWriterMacro: IGeneratorWriterMacro
		{
			void Write( GeneratorWriter writer, ScopeType scopeType );
			void Write( StringBuilder sb, MELMEREN.SourceCode.Languages.ILanguage language, ScopeType scopeType );
		}

		#region NullCodeStyle
		
		/// <summary>
		/// Style used when none is given: indent size 2, every braces setting at end of line with
		/// AATwo, and setters other than IndentSize ignore their value. All writers share one
		/// instance, so setting its IndentSize raises CodeStyleChanged for every writer subscribed
		/// to it.
		/// </summary>
		private class NullCodeStyle: ICodeStyleService, IBracesLayoutCodeStyle
		{
			public static ICodeStyleService Instance { get { return instance; } }
			private static NullCodeStyle instance = new NullCodeStyle();

			private NullCodeStyle()
			{
			}

			public event EventHandler CodeStyleChanged;
			
			public IBracesLayoutCodeStyle BracesLayout { get { return this; } }
			public int IndentSize { get { return indentSize; } set { if( indentSize != value ) { indentSize = value; if( CodeStyleChanged != null ) CodeStyleChanged( this, EventArgs.Empty ); } } }
			
			public ParenthesisLayoutStyle TypeAndNamespaceDeclaration { get { return ParenthesisLayoutStyle.AtEndOfLine | ParenthesisLayoutStyle.AATwo; } set { } }
			public ParenthesisLayoutStyle MemberDeclaration { get { return ParenthesisLayoutStyle.AtEndOfLine | ParenthesisLayoutStyle.AATwo; } set { } }
			public ParenthesisLayoutStyle Other { get { return ParenthesisLayoutStyle.AtEndOfLine | ParenthesisLayoutStyle.AATwo; } set { } }
			public bool PlaceEmptyTogether { get { return false; } set { } }

			public bool IsInitialized { get { return true; } }
			public bool IsDisposed { get { return false; } }
			public void InitializeService() {}
			public void Dispose() {}
			
			private int indentSize = 2;
		}

		#endregion

		#region Construction

		[CLSCompliant(false)]
		public GeneratorWriter( MELMEREN.SourceCode.Languages.ILanguage language, Stream outStream ): this( language, outStream, null )
		{
		}
		
		[CLSCompliant(false)]
		public GeneratorWriter( MELMEREN.SourceCode.Languages.ILanguage language, Stream outStream, ICodeStyleService codeStyle ): this( language, CreateStreamWriter(outStream), codeStyle )
		{
		}

		private static StreamWriter CreateStreamWriter( Stream outStream )
		{
			// AutoFlush pushes each write to the stream immediately; Dispose neither flushes nor
			// closes this writer.
			StreamWriter writer = new StreamWriter( outStream );
			writer.AutoFlush = true;
			return writer;
		}

		[CLSCompliant(false)]
		public GeneratorWriter( MELMEREN.SourceCode.Languages.ILanguage language, TextWriter outWriter ): this( language, outWriter, null )
		{
		}
		
		[CLSCompliant(false)]
		public GeneratorWriter( MELMEREN.SourceCode.Languages.ILanguage language, TextWriter outWriter, ICodeStyleService codeStyle )
		{
			if( outWriter == null )
				throw new ArgumentNullException("outWriter");

			this.outWriter = outWriter;
			this.location = new Location( 1, 1 );
			this.indenting = true;
			this.indent = 0;
			this.language = language;
			this.codeStyle = codeStyle ?? NullCodeStyle.Instance;
			// The subscription keeps the indent string in step with IndentSize changes; Dispose
			// removes it.
			this.codeStyle.CodeStyleChanged += new EventHandler(codeStyle_CodeStyleChanged);
			UpdateIndentString();
		}

		/// <summary>
		/// A null outWriter is the flag the other members test before throwing
		/// ObjectDisposedException; the text writer itself is left open.
		/// </summary>
		public void Dispose()
		{
			if( this.codeStyle != null )
			{
				this.codeStyle.CodeStyleChanged -= new EventHandler(codeStyle_CodeStyleChanged);
				this.codeStyle = null;
			}
			this.outWriter = null;
		}

		#endregion

		[CLSCompliant(false)]
		public MELMEREN.SourceCode.Languages.ILanguage Language
		{
			get { return this.language; }
		}

		/// <summary>
		/// Called after indent, indenting or style changes; text already written keeps its old
		/// indentation.
		/// </summary>
		private void UpdateIndentString()
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			if( this.indenting )
			{
				this.indentString = new string( ' ', this.indent * this.codeStyle.IndentSize );
			}
			else
			{
				this.indentString = string.Empty;
			}
		}

		public int Indent
		{
			get
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");

				return this.indent;
			}
			set
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");
				
				// Negative values clamp to 0, so an extra close brace or IndentDecrease cannot
				// make the depth negative.
				if( value < 0 )
					value = 0;
				
				if( this.indent != value )
				{
					this.indent = value;
					UpdateIndentString();
				}
			}
		}
		
		public string IndentString
		{
			get { return this.indentString; }
		}

		public Location Location
		{
			get
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");

				return this.location;
			}
		}

		public ICodeStyleService CodeStyle
		{
			get
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");

				return this.codeStyle;
			}
			// Null falls back to the shared default style. The handler moves to the new style, but
			// the indent string is rebuilt only on the next indent change or style event.
			set
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");
				
				if( value == null )
					value = NullCodeStyle.Instance;

				if( !Object.ReferenceEquals(value, this.codeStyle) )
				{
					if( this.codeStyle != null )
						this.codeStyle.CodeStyleChanged -= new EventHandler(codeStyle_CodeStyleChanged);
					this.codeStyle = value;
					if( this.codeStyle != null )
						this.codeStyle.CodeStyleChanged += new EventHandler(codeStyle_CodeStyleChanged);
				}
			}
		}

		/// <summary>
		/// Flushes a pending break, then splits on line feeds. Each complete line is indented and
		/// ended, and text after the last feed stays open. For example, 'a\r\nb' writes 'a', a
		/// break, then 'b' with no break; a lone '\n' just ends the line, and an empty string still
		/// writes the indent if it is due.
		/// </summary>
		public void Write( string text )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			if( text == null )
				throw new ArgumentNullException("text");

			WriteLinePostponed();

			int pos = text.IndexOf('\n');
			if( pos == 0 && text.Length == 1 )
			{
				// eol
				WriteLine();
			}
			else if( pos >= 0 )
			{
				int start = 0;
				while( pos >= 0 )
				{
					__WriteLine( text.Substring( start, ( pos > 0 && text[pos-1] == '\r' ? pos-1 : pos ) - start ) );
					start = pos + 1;
					pos = text.IndexOf('\n', start);
				}

				if( start < text.Length )
				{
					__Write( text.Substring( start ) );
				}
			}
			else
			{
				__Write( text );
			}
		}

		/// <summary>
		/// Reader lines are joined with breaks, but the last one is not ended; an empty reader
		/// writes only the pending break, if any.
		/// </summary>
		public void Write( TextReader reader )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			if( reader == null )
				throw new ArgumentNullException("reader");

			WriteLinePostponed();

			string str = reader.ReadLine();
			if( str != null )
			{
				__Write( str );
				while( ( str = reader.ReadLine() ) != null )
				{
					WriteLine();
					__Write( str );
				}
			}
		}

		public void Write( IGeneratorWriterMacro macro )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			if( macro == null )
				throw new ArgumentNullException("macro");

			// The macro works through the writer's own members, so its output depends on the
			// current indent, style and conditional variables.
			macro.Write( this );
		}
		
		public void WriteLine( string text )
		{
			WriteLine( text, false );
		}
		
		public void WriteLine()
		{
			WriteLine( false );
		}

		/// <summary>
		/// With postponeNewLine true, the break is only recorded and emitted by the next output,
		/// which lets a caller raise the indent for the following line first.
		/// </summary>
		public void WriteLine( string text, bool postponeNewLine )
		{
			Write( text );
			WriteLine( postponeNewLine );
		}
		
		public void WriteLine( bool postponeNewLine )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			// An earlier pending break is written first, so two postponed calls in a row still
			// give two breaks.
			WriteLinePostponed();

			if( postponeNewLine )
			{
				this.newLinePostponed = true;
			}
			else
			{
				OutputNewLine();
			}
		}
		
		private void WriteLinePostponed()
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			if( this.newLinePostponed )
			{
				OutputNewLine();
				this.newLinePostponed = false;
			}
		}

		/// <summary>
		/// Every line break reaches the output through here: it advances the location's line and
		/// arms the lazy indent.
		/// </summary>
		private void OutputNewLine()
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			this.outWriter.WriteLine();
			this.location.AddLine();
			this.isToIndent = true;
			this.afterEOL = true;
		}

		/// <summary>
		/// Writes without indentation or pending-break handling. The location advances by character
		/// count only, and the callers shown pass text without line feeds.
		/// </summary>
		private void __WriteRaw( string text )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			this.afterEOL = false;

			this.outWriter.Write( text );
			this.location.AddChars( text.Length );
		}
		
		private void __Write( string text )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			WriteIndentOpt();
			__WriteRaw( text );
		}
		
		private void __WriteLine( string text )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			__Write( text );
			WriteLine();
		}
		
		private void WriteIndentOpt()
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			// isToIndent is cleared before the nested __Write, which calls back into this method,
			// so the recursion stops after one level.
			if( this.isToIndent )
			{
				this.isToIndent = false;
				// If the current span began at exactly this position, its start moves past the
				// indent, so it marks the first real character.
				bool startsObject = this.objectCodeLocation != null && this.objectCodeLocation.StartLocation == this.location;
				__Write( this.indentString );
				if( startsObject )
					this.objectCodeLocation.StartLocation = this.location;
			}
		}

		#region Begin/EndObject

		public void BeginObject( object responsible )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			// Pushes a span recording the responsible object, the enclosing span and the current
			// indent width. A span with no parent becomes the top-most one, so each later root
			// span replaces the earlier one.
			this.objectCodeLocation = new CodeLocation( responsible, this.objectCodeLocation, this.indentString.Length );
			if( this.objectCodeLocation.ParentResponsible == null )
				this.topMostLocation = this.objectCodeLocation;

			this.objectCodeLocation.StartLocation = this.location;
		}

		public void EndObject()
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			// Must pair with an earlier BeginObject; with no span open, the current entry is null
			// and this line throws.
			this.objectCodeLocation.EndLocation = this.location;
			this.objectCodeLocation = this.objectCodeLocation.ParentResponsible;
		}

		#endregion

		public bool AfterEOL
		{
			get
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");

				return this.afterEOL;
			}
		}

		public bool Indenting
		{
			get
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");

				return this.indenting;
			}
			set
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");
				
				if( this.indenting != value )
				{
					this.indenting = value;
					UpdateIndentString();
				}
			}
		}

		public CodeLocation TopMostCodeLocation
		{
			get
			{
				if( this.outWriter == null )
					throw new ObjectDisposedException("this");

				return this.topMostLocation;
			}
		}

		#region CTS

		public static IGeneratorScopeWriterMacro GetCloseScope( ScopeType scopeType )
		{
			// All four lookups index a 25-entry table by the numeric ScopeType, so a value outside
			// 0 to 24 throws IndexOutOfRangeException; every call returns the same shared
			// instance.
			return closeScopes[(int)scopeType];
		}

		public static IGeneratorScopeWriterMacro GetCloseScopeAndNL( ScopeType scopeType )
		{
			return closeScopeAndNLs[(int)scopeType];
		}

		public static IGeneratorScopeWriterMacro GetOpenScope( ScopeType scopeType )
		{
			return openScopes[(int)scopeType];
		}

		public static IGeneratorScopeWriterMacro GetOpenScopeNestedBlock( ScopeType scopeType )
		{
			return openScopeNestedBlocks[(int)scopeType];
		}

		public void GenerateCloseScope( ScopeType scopeType )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			// Uses the line-ending variant, so output after the brace starts on a new line.
			GetCloseScopeAndNL( scopeType ).Write( this );
		}

		[Obsolete("Use GenerateCloseScope(ScopeType), this member does not support CTS.")]
		public void GenerateCloseBrace()
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			GetCloseScopeAndNL( ScopeType.Unknown ).Write( this );
		}

		public void GenerateOpenScope( ScopeType scopeType )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			GetOpenScope( scopeType ).Write( this );
		}

		[Obsolete("Use GenerateCloseBrace(ScopeType), this member does not support CTS.")]
		public void GenerateOpenBrace()
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			GetOpenScope( ScopeType.Unknown ).Write( this );
		}

		private static IGeneratorScopeWriterMacro[] closeScopes = new IGeneratorScopeWriterMacro[25];
		private static IGeneratorScopeWriterMacro[] closeScopeAndNLs = new IGeneratorScopeWriterMacro[25];
		private static IGeneratorScopeWriterMacro[] openScopes = new IGeneratorScopeWriterMacro[25];
		private static IGeneratorScopeWriterMacro[] openScopeNestedBlocks = new IGeneratorScopeWriterMacro[25];
		/// <summary>
		/// Builds one macro per scope type and variant when the type is first used. The macros hold
		/// only their scope type and break flag, so all writers share them.
		/// </summary>
		static GeneratorWriter()
		{
			for( int i = 0; i < 25; i ++ )
				closeScopes[i] = new __CloseBraceMacro( false, (ScopeType)i );
			for( int i = 0; i < 25; i ++ )
				closeScopeAndNLs[i] = new __CloseBraceMacro( true, (ScopeType)i );
			for( int i = 0; i < 25; i ++ )
				openScopes[i] = new __OpenBraceMacro( (ScopeType)i );
			for( int i = 0; i < 25; i ++ )
				openScopeNestedBlocks[i] = new __OpenBraceNestedBlockMacro( (ScopeType)i );
		}
		#endregion

		private void codeStyle_CodeStyleChanged( object sender, EventArgs e )
		{
			if( this.outWriter == null )
				throw new ObjectDisposedException("this");

			// Rebuilds the indent string so a changed IndentSize applies from the next line on.
			UpdateIndentString();
		}
		
		#region Conditional Variables

		public void AddConditionalVariable( string variable )
		{
			if( variable == null )
				throw new ArgumentNullException("variable");
			
			// Locking on this instance serialises changes and lookups on the set; adding a name
			// twice keeps one entry.
			lock( this )
			{
				if( this.conditionalVariables == null )
				{
					this.conditionalVariables = new Hashtable();
					this.conditionalVariables.Add( variable, null );
				}
				else if( !this.conditionalVariables.Contains( variable ) )
				{
					this.conditionalVariables.Add( variable, null );
				}
			}
		}

		public void RemoveConditionalVariable( string variable )
		{
			if( variable == null )
				throw new ArgumentNullException("variable");
			
			lock( this )
			{
				// Removing a name that was never added does nothing.
				if( this.conditionalVariables != null && this.conditionalVariables.Contains( variable ) )
				{
					this.conditionalVariables.Remove( variable );
				}
			}
		}

		public bool IsConditionalVariableDefined( string variable )
		{
			lock( this )
			{
				if( variable == null )
					throw new ArgumentNullException("variable");

				// Before any add there is no set, so every name reports false.
				if( this.conditionalVariables == null )
					return false;
				
				return this.conditionalVariables.Contains( variable );
			}
		}

		public string[] ConditionalVariables
		{
			get
			{
				lock( this )
				{
					if( this.conditionalVariables == null )
						return new string[0];
					
					// Returns the names as a string array in Hashtable order, which is
					// unspecified, or an empty array when none were added.
					return (string[])MELMEREN.XUtility.XCollectionUtility.ToArray( this.conditionalVariables.Keys, typeof(string) );
				}
			}
		}
		#endregion
	}
}
