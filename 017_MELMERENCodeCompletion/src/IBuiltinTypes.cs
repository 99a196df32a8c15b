/*
 * Maps a runtime Type to the type literal that represents it.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	public interface IBuiltinTypes
	{
		ITypeLiteral GetBuiltinType(Type type);
	}
}
