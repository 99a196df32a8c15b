// Stands in for Managed DirectX: Microsoft.DirectX.DirectXException, the base of its errors.
using System;

namespace Microsoft.DirectX
{
	/// <summary>An error reported by DirectX.</summary>
	public class DirectXException : Exception
	{
		public DirectXException()
		{
		}

		public DirectXException(string message)
			: base(message)
		{
		}
	}
}
