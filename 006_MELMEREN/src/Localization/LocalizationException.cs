/*
 * Base exception for localization failures, carrying an optional message and inner exception.
 */
using System;

namespace MELMEREN.Localization;

public class LocalizationException : Exception
{
	public LocalizationException()
	{
	}

	public LocalizationException(string msg)
		: base(msg)
	{
	}

	public LocalizationException(string msg, Exception inner)
		: base(msg, inner)
	{
	}
}
