/*
 * Internal delegate that takes one object argument and returns nothing.
 */
using System;

namespace MELMEREN.XSpace
{
	internal delegate void MethodArg1Invoker(Object obj);
}
