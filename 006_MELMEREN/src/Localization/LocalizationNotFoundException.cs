/*
 * Exception for a localization name that was not found. Its invariant-culture message names the
 * resource and, when given, the assembly's full name.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace MELMEREN.Localization;

public class LocalizationNotFoundException : LocalizationException
{
	/// <summary>
	/// The inner argument does not affect the text; a null assembly appears as "(n/a)".
	/// </summary>
	protected static string CreateMessage(Assembly asm, string resourceName, Exception inner)
	{
		return string.Format(CultureInfo.InvariantCulture, "Localization \"{0}\" not found in assembly \"{1}\".", new object[2] { resourceName, (asm != null) ? asm.FullName : "(n/a)" });
	}

	protected static string CreateMessage(string resourceName, Exception inner)
	{
		return string.Format(CultureInfo.InvariantCulture, "Localization \"{0}\" not found.", new object[1] { resourceName });
	}

	public LocalizationNotFoundException(string resourceName)
		: base(CreateMessage(resourceName, null))
	{
	}

	public LocalizationNotFoundException(string resourceName, Exception inner)
		: base(CreateMessage(resourceName, inner), inner)
	{
	}

	public LocalizationNotFoundException(Assembly asm, string resourceName)
		: base(CreateMessage(asm, resourceName, null))
	{
	}

	public LocalizationNotFoundException(Assembly asm, string resourceName, Exception inner)
		: base(CreateMessage(asm, resourceName, inner), inner)
	{
	}
}
