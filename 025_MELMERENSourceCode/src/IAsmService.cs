/*
 * Declares a disposable service contract for getting and setting a file name, with a key name and
 * named options.
 */
using System;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode
{
	public interface IAsmService : IXService, IDisposable
	{
		void GetFile(out string fileName, out string keyName, out bool option);
		void SetFile(string fileName);
		bool GetOption(string optionName);
		string GetFile();
	}
}
