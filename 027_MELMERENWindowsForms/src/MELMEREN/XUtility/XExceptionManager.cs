using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Chooses how the runtime library treats a wrong argument from a child's program: throw, or
	/// skip the command and go on.
	/// </summary>
	public sealed class XExceptionManager
	{
		private static volatile bool raiseException = true;

		private XExceptionManager()
		{
		}

		/// <summary>
		/// True (the default) to throw; false to skip the command, returning null where it
		/// returns a value.
		/// </summary>
		public static bool RaiseException
		{
			get { return raiseException; }
			set { raiseException = value; }
		}
	}
}
