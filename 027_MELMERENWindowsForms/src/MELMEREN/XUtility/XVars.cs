using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Named variables of the running application, such as "MELMEREN:ProjectName", kept as
	/// environment variables of the process, so a program and the processes it starts share them.
	/// </summary>
	public sealed class XVars
	{
		private static readonly XVars defaultVars = new XVars();

		private XVars()
		{
		}

		/// <summary>
		/// The variables of the application.
		/// </summary>
		public static XVars Default
		{
			get { return defaultVars; }
		}

		/// <summary>
		/// The value of the variable <paramref name="name"/>, or null when it is not set.
		/// </summary>
		public string GetVar(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			return Environment.GetEnvironmentVariable(name);
		}
	}
}
