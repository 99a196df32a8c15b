/*
 * Delegate for DirectInput actions, receiving the device, the action, an int data value and the
 * buffered data.
 */
using Microsoft.DirectX.DirectInput;

namespace MELMEREN.XSpace
{
	public delegate void XInputActionHandler(Device device, XInputAction action, int data, BufferedData bufData);
}
