/*
 * Holds the single shared set of built-in types for this language, created once by the static
 * constructor and exposed through Instance. InitializeTypes maps each keyword, from void through
 * string, to its CLR type through AddBuiltinType.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;

namespace MELMEREN.SourceCode.Languages
{
	/// <summary>
	/// Manages the built-in types.
	/// </summary>
	[Serializable]
	internal sealed class JSharpBuiltinTypes:BuiltinTypes
	{
		#region Singleton pattern

		/// <summary>
		/// The only instance of this type.
		/// </summary>
		static JSharpBuiltinTypes instance;
		#endregion

		/// <summary>
		/// Initializes the types.
		/// </summary>
		protected override void InitializeTypes()
		{
			__voidT= AddBuiltinType("void",typeof(void));
			__byteT= AddBuiltinType("byte",typeof(byte));
			__sbyteT= AddBuiltinType("sbyte",typeof(sbyte));
			__shortT= AddBuiltinType("short",typeof(short));
			__ushortT = AddBuiltinType("ushort",typeof(ushort));
			__intT= AddBuiltinType("int",typeof(int));
			__uintT= AddBuiltinType("uint",typeof(uint));
			__longT= AddBuiltinType("long",typeof(long));
			__ulongT= AddBuiltinType("ulong",typeof(ulong));
			__boolT= AddBuiltinType("bool",typeof(bool));
			__charT= AddBuiltinType("char",typeof(char));
			__floatT= AddBuiltinType("float",typeof(float));
			__doubleT= AddBuiltinType("double",typeof(double));
			__decimalT= AddBuiltinType("decimal",typeof(decimal));
			__objectT= AddBuiltinType("object",typeof(object));
			__stringT= AddBuiltinType("string",typeof(string));
			// DateTime gets no keyword; it is wrapped in a TypeReference with no parent, since
			// this FromSystemType overload passes null as the parent.
			__dateT= ReflectedData.TypeReference.FromSystemType(typeof(DateTime));
		}
		static JSharpBuiltinTypes()
		{
			// The runtime runs this once, before Instance is first read, so every caller shares
			// one object.
			instance= new JSharpBuiltinTypes();
		}
		/// <summary>
		/// Gets the only instance of this class.
		/// </summary>
		public static IBuiltinTypes Instance
		{
			get {
				return instance;
			}
		}
	}
}
