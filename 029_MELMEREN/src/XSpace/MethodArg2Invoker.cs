/*
 * Internal delegate with the same single-object signature as MethodArg1Invoker.
 */
using System;

namespace MELMEREN.XSpace
{
	internal delegate void MethodArg2Invoker(Object obj);
}
