/*
 * Language-side view of the built-in types. It extends the code completion interface of the same
 * name, resolves type names, and maps a type name, a System.Type or a type reference onto the
 * language's built-in type reference. It also exposes one reference for each primitive type, such
 * as intT or stringT.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.Languages {
	[CLSCompliant(false)]
	public interface IBuiltinTypes : MELMEREN.CodeCompletion.IBuiltinTypes {
		ICodeCompletionObjectResolution ResolveTypeName(string name);
		ITypeReference GetBuiltinTypeFromSystemType(string name);
		ITypeReference GetBuiltinTypeFromSystemType(Type systemType);
		ITypeReference GetBuiltinTypeFromSystemType(ITypeReference type);
		ITypeReference voidT { get; }
		ITypeReference byteT { get; }
		ITypeReference sbyteT { get; }
		ITypeReference shortT { get; }
		ITypeReference ushortT { get; }
		ITypeReference intT { get; }
		ITypeReference uintT { get; }
		ITypeReference longT { get; }
		ITypeReference ulongT { get; }
		ITypeReference boolT { get; }
		ITypeReference charT { get; }
		ITypeReference floatT { get; }
		ITypeReference doubleT { get; }
		ITypeReference decimalT { get; }
		ITypeReference objectT { get; }
		ITypeReference stringT { get; }
		ITypeReference dateT { get; }
	}
}
