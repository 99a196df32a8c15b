// Stands in for Managed DirectX: the Direct3D error types the tree catches or throws.
using System;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>A Direct3D error.</summary>
	public class GraphicsException : DirectXException
	{
		public GraphicsException()
		{
		}

		public GraphicsException(string message)
			: base(message)
		{
		}
	}

	/// <summary>A call that is not valid in the device's state or with its arguments.</summary>
	public class InvalidCallException : GraphicsException
	{
		public InvalidCallException()
		{
		}

		public InvalidCallException(string message)
			: base(message)
		{
		}
	}

	/// <summary>The mesh data is not valid.</summary>
	public class InvalidMeshException : GraphicsException
	{
		public InvalidMeshException()
		{
		}

		public InvalidMeshException(string message)
			: base(message)
		{
		}
	}

	/// <summary>The device has no video memory left.</summary>
	public class OutOfVideoMemoryException : GraphicsException
	{
	}

	/// <summary>The device was lost.</summary>
	public class DeviceLostException : GraphicsException
	{
	}

	/// <summary>The device was lost and can be reset now.</summary>
	public class DeviceNotResetException : GraphicsException
	{
	}

	/// <summary>The device does not offer what was asked for.</summary>
	public class NotAvailableException : GraphicsException
	{
	}
}
