using System;
using System.Globalization;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// One parameter of the application's command line: an option written "-c" or "--name"
	/// (with "=value", or the value as the next argument), or, when created without a name, the
	/// next plain argument such as a file name. <see cref="XCommandLineParameters"/> fills in the
	/// value.
	/// </summary>
	public class XCommandLineParameter
	{
		private readonly char shortName;
		private readonly string longName;
		private readonly Type type;
		private object value;

		/// <summary>
		/// A parameter that takes the next plain argument as a string.
		/// </summary>
		public XCommandLineParameter()
			: this('\0', null, typeof(string), null)
		{
		}

		/// <param name="shortName">The letter of the option, written "-c".</param>
		/// <param name="longName">The name of the option, written "--name".</param>
		/// <param name="type">The type of the value. A bool option written without a value is true.</param>
		/// <param name="defaultValue">The value when the option is not on the command line.</param>
		public XCommandLineParameter(char shortName, string longName, Type type, object defaultValue)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			this.shortName = shortName;
			this.longName = longName;
			this.type = type;
			this.value = defaultValue;
		}

		/// <summary>
		/// The value from the command line, or the default value.
		/// </summary>
		public object Value
		{
			get { return this.value; }
		}

		internal bool IsOption
		{
			get { return this.shortName != '\0' || this.longName != null; }
		}

		internal bool IsFlag
		{
			get { return this.type == typeof(bool); }
		}

		/// <summary>
		/// Whether the option is written <paramref name="name"/>: one letter after "-", or the long
		/// name after "--".
		/// </summary>
		internal bool Matches(string name, bool isLong)
		{
			return isLong ? name == this.longName : name.Length == 1 && name[0] == this.shortName;
		}

		internal void SetValue(string text)
		{
			this.value = this.type == typeof(string) ? text : Convert.ChangeType(text, this.type, CultureInfo.InvariantCulture);
		}
	}
}
