/*
 * Application exception that carries only a message string, and is serializable.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class XMLException : System.ApplicationException
	{
		public XMLException(string message) : base(message)
		{
		}
	}
}
