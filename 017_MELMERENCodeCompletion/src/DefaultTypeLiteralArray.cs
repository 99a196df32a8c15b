using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// An array type: the element type with the number of dimensions (rank) of the array.
	/// </summary>
	public sealed class DefaultTypeLiteralArray : ITypeLiteral
	{
		private readonly int rank;
		private readonly ITypeLiteral type;

		/// <exception cref="ArgumentOutOfRangeException"><paramref name="rank"/> is less than 1.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="type"/> is <see langword="null"/>.</exception>
		public DefaultTypeLiteralArray(int rank, ITypeLiteral type)
		{
			if (rank < 1)
			{
				throw new ArgumentOutOfRangeException("rank");
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			this.rank = rank;
			this.type = type;
		}

		#region ITypeLiteral Members

		public TypeLiteralCategory Category
		{
			get
			{
				return TypeLiteralCategory.Array;
			}
		}

		public string Keyword
		{
			get
			{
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
				return rank;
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
