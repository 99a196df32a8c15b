using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// The parameters of the application's command line, read from it when created. Unknown
	/// options and surplus arguments are ignored; a value that does not fit its parameter's type
	/// leaves the default value.
	/// </summary>
	public class XCommandLineParameters
	{
		private readonly XCommandLineParameter[] parameters;

		public XCommandLineParameters(params XCommandLineParameter[] parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			this.parameters = parameters;
			string[] args = Environment.GetCommandLineArgs();
			// The first argument is the program itself.
			int nextPlain = 0;
			for (int index = 1; index < args.Length; index++)
			{
				string arg = args[index];
				if (arg.Length > 1 && arg[0] == '-')
				{
					bool isLong = arg.StartsWith("--", StringComparison.Ordinal);
					string name = arg.Substring(isLong ? 2 : 1);
					string text = null;
					int equals = name.IndexOf('=');
					if (equals >= 0)
					{
						text = name.Substring(equals + 1);
						name = name.Substring(0, equals);
					}
					XCommandLineParameter parameter = FindOption(name, isLong);
					if (parameter == null)
					{
						continue;
					}
					if (text == null)
					{
						if (parameter.IsFlag)
						{
							text = bool.TrueString;
						}
						else if (index + 1 < args.Length)
						{
							text = args[++index];
						}
						else
						{
							continue;
						}
					}
					SetValue(parameter, text);
				}
				else
				{
					// Plain arguments go to the unnamed parameters in their order.
					while (nextPlain < parameters.Length && parameters[nextPlain].IsOption)
					{
						nextPlain++;
					}
					if (nextPlain < parameters.Length)
					{
						SetValue(parameters[nextPlain++], arg);
					}
				}
			}
		}

		private XCommandLineParameter FindOption(string name, bool isLong)
		{
			foreach (XCommandLineParameter parameter in this.parameters)
			{
				if (parameter.IsOption && parameter.Matches(name, isLong))
				{
					return parameter;
				}
			}
			return null;
		}

		private static void SetValue(XCommandLineParameter parameter, string text)
		{
			try
			{
				parameter.SetValue(text);
			}
			catch (FormatException)
			{
			}
			catch (InvalidCastException)
			{
			}
			catch (OverflowException)
			{
			}
		}
	}
}
