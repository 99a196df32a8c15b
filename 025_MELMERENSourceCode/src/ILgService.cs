/*
 * Exposes two read-only flags, IsX and IsP, through a disposable service.
 */
using System;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode
{
	public interface ILgService : IXService, IDisposable
	{
		bool IsX { get; }
		bool IsP { get; }
	}
}
