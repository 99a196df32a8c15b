/*
 * An event argument type that carries no data, so only its type conveys the event.
 */
using System;

namespace MELMEREN.Debugging
{
	public class CannotStopDebuggeeEventArgs : EventArgs
	{
	}
}
