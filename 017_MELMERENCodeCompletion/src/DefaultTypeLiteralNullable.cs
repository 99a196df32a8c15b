/*
 * Represents a nullable type literal T? by wrapping the underlying type literal, which Type
 * returns. The wrapped literal is required and fixed at construction. Category is Nullable, and
 * Keyword, Name and PreresolvedResolution are null, so consumers follow Type to reach the
 * underlying type.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// A nullable value type (<c>T?</c>); Type is the underlying type.
	/// </summary>
	public sealed class DefaultTypeLiteralNullable : ITypeLiteral
	{
		private readonly ITypeLiteral type;

		/// <exception cref="ArgumentNullException"><paramref name="type"/> is <see langword="null"/>.</exception>
		public DefaultTypeLiteralNullable(ITypeLiteral type)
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
				return TypeLiteralCategory.Nullable;
			}
		}

		public string Keyword
		{
			get
			{
				// No keyword or name of its own; the underlying type is reached through Type.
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
