using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// A type written as a (possibly qualified, possibly generic) name, resolved on demand.
	/// </summary>
	public class DefaultTypeLiteralName : ITypeLiteral
	{
		private readonly GeneralName name;

		/// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
		public DefaultTypeLiteralName(GeneralName name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			this.name = name;
		}

		#region ITypeLiteral Members

		public TypeLiteralCategory Category
		{
			get
			{
				return TypeLiteralCategory.Name;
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
				return name;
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

		/// <summary>
		/// A plain name carries no resolution; <see cref="DefaultTypeLiteralNamePreresolved"/> does.
		/// </summary>
		public virtual ICodeCompletionObjectResolution PreresolvedResolution
		{
			get
			{
				return null;
			}
		}

		#endregion

		public override string ToString()
		{
			return name.Format();
		}
	}
}
