/*
 * Represents a pointer type literal T* by wrapping the referent type literal, which Type returns.
 * The referent is required and fixed at construction. Category is Pointer; Keyword, Name and
 * PreresolvedResolution are null and ArrayDimensions is 0.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// A pointer type (<c>T*</c>); Type is the referent type.
	/// </summary>
	public sealed class DefaultTypeLiteralPointer : ITypeLiteral
	{
		private readonly ITypeLiteral type;

		/// <exception cref="ArgumentNullException"><paramref name="type"/> is <see langword="null"/>.</exception>
		public DefaultTypeLiteralPointer(ITypeLiteral type)
		{
			// Type is the only data this literal carries, so a null would leave nothing to
			// resolve.
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			this.type = type;
		}

		#region ITypeLiteral Members

		public TypeLiteralCategory Category
		{
			get
			{
				return TypeLiteralCategory.Pointer;
			}
		}

		public string Keyword
		{
			get
			{
				// No keyword or name of its own; the referent is reached through Type.
				return null;
			}
		}

		public GeneralName Name
		{
			get
			{
				return null;
			}
		}

		public int ArrayDimensions
		{
			get
			{
				return 0;
			}
		}

		public ITypeLiteral Type
		{
			get
			{
				return type;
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
	}
}
