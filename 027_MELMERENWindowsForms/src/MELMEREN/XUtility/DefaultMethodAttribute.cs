using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Marks the overload that the icon editor uses when an icon names the method without
	/// choosing an overload. The editor finds this attribute by its full name,
	/// MELMEREN.XUtility.DefaultMethodAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class DefaultMethodAttribute : Attribute
	{
	}
}
