using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Marks an assembly as one whose build date is recorded. It is a marker only: it carries no
	/// value, and nothing in this code base reads it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class XBuildDateAttribute : Attribute
	{
	}
}
