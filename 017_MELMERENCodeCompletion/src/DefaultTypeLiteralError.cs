using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// The type of a place where the text held no valid type (a syntax error); it resolves to nothing.
	/// </summary>
	public sealed class DefaultTypeLiteralError : ITypeLiteral
	{
		/// <summary>
		/// The one instance; an error type carries no data.
		/// </summary>
		public static readonly DefaultTypeLiteralError Instance = new DefaultTypeLiteralError();

		private DefaultTypeLiteralError()
		{
		}

		#region ITypeLiteral Members

		public TypeLiteralCategory Category
		{
			get
			{
				return TypeLiteralCategory.Error;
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
				return 0;
			}
		}

		public ITypeLiteral Type
		{
			get
			{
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
	}
}
