/*
 * Represents each built-in C# type keyword as one shared instance, such as Int for "int". The
 * constructor is private, so the static fields are the only instances and two literals of the same
 * keyword are the same object. Category is always Builtin and Keyword holds the text. Name, Type
 * and PreresolvedResolution are null and ArrayDimensions is 0, because a keyword type has no name,
 * element type or resolution of its own.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// A built-in type written with its C# keyword (<c>int</c>, <c>string</c>, …).
	/// </summary>
	public sealed class DefaultTypeLiteralBuiltin : ITypeLiteral
	{
		/// <summary>
		/// Shared singletons: code can compare a literal against these fields by reference.
		/// </summary>
		public static readonly DefaultTypeLiteralBuiltin Void = new DefaultTypeLiteralBuiltin("void");
		public static readonly DefaultTypeLiteralBuiltin Bool = new DefaultTypeLiteralBuiltin("bool");
		public static readonly DefaultTypeLiteralBuiltin Byte = new DefaultTypeLiteralBuiltin("byte");
		public static readonly DefaultTypeLiteralBuiltin SByte = new DefaultTypeLiteralBuiltin("sbyte");
		public static readonly DefaultTypeLiteralBuiltin Char = new DefaultTypeLiteralBuiltin("char");
		public static readonly DefaultTypeLiteralBuiltin Short = new DefaultTypeLiteralBuiltin("short");
		public static readonly DefaultTypeLiteralBuiltin UShort = new DefaultTypeLiteralBuiltin("ushort");
		public static readonly DefaultTypeLiteralBuiltin Int = new DefaultTypeLiteralBuiltin("int");
		public static readonly DefaultTypeLiteralBuiltin UInt = new DefaultTypeLiteralBuiltin("uint");
		public static readonly DefaultTypeLiteralBuiltin Long = new DefaultTypeLiteralBuiltin("long");
		public static readonly DefaultTypeLiteralBuiltin ULong = new DefaultTypeLiteralBuiltin("ulong");
		public static readonly DefaultTypeLiteralBuiltin Float = new DefaultTypeLiteralBuiltin("float");
		public static readonly DefaultTypeLiteralBuiltin Double = new DefaultTypeLiteralBuiltin("double");
		public static readonly DefaultTypeLiteralBuiltin Decimal = new DefaultTypeLiteralBuiltin("decimal");
		public static readonly DefaultTypeLiteralBuiltin String = new DefaultTypeLiteralBuiltin("string");
		public static readonly DefaultTypeLiteralBuiltin Object = new DefaultTypeLiteralBuiltin("object");

		private readonly string keyword;

		/// <summary>
		/// Only the shared instances above exist, one per keyword.
		/// </summary>
		private DefaultTypeLiteralBuiltin(string keyword)
		{
			// The exact keyword text, returned both by Keyword and by ToString.
			this.keyword = keyword;
		}

		#region ITypeLiteral Members

		public TypeLiteralCategory Category
		{
			get
			{
				return TypeLiteralCategory.Builtin;
			}
		}

		public string Keyword
		{
			get
			{
				return keyword;
			}
		}

		public GeneralName Name
		{
			get
			{
				// A keyword type is identified by Keyword alone, so it has no name.
				return null;
			}
		}

		public int ArrayDimensions
		{
			get
			{
				// Arrays are represented elsewhere; a built-in literal itself is never an array.
				return 0;
			}
		}

		public ITypeLiteral Type
		{
			get
			{
				// A keyword type wraps no other type.
				return null;
			}
		}

		public ICodeCompletionObjectResolution PreresolvedResolution
		{
			get
			{
				return null;
			}
		}

		#endregion

		public override string ToString()
		{
			// Prints the keyword, so Int prints as "int".
			return keyword;
		}
	}
}
