using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An error has been added or removed iot a command
	/// </summary>
	public class IconCommandErrorArgs: ChangeEventArgs, ISuppressDirtyChange
	{
		private IconCommandError error;
		public IconCommandErrorArgs(IChangeNotifier changedObject, IconCommandError error)
			: base(changedObject)
		{
			this.error= error;
		}
		
		public IconCommandError Error
		{
			get
			{
				return error;
			}
		}
	}
	/// <summary>
	/// Represents a syntax error in a command. Used for unsupported parameter
	/// values and wrong number of arguments for example
	/// </summary>
	public class SyntaxError
	{
		private object reporterIdentifier;
		private string errorText;
		private int startLine;
		private int startChar;
		private int endLine;
		private int endChar;
		
		public SyntaxError(object reporterIdentifier, string errorText, int startLine, int startChar, int endLine, int endChar)
		{
			this.reporterIdentifier= reporterIdentifier;
			this.errorText= errorText;
			this.startLine= startLine;
			this.startChar= startChar;
			this.endLine= endLine;
			this.endChar= endChar;
		}
		
		public object ReporterIdentifier
		{
			get
			{
				return reporterIdentifier;
			}
		}
		public string ErrorText
		{
			get
			{
				return errorText;
			}
		}
		public int StartLine
		{
			get
			{
				return startLine;
			}
		}
		public int StartChar
		{
			get
			{
				return startChar;
			}
		}
		public int EndLine
		{
			get
			{
				return endLine;
			}
		}
		public int EndChar
		{
			get
			{
				return endChar;
			}
		}
	}
}
