using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// A type name that comes with its resolution already made (e.g. built from a reflected type), so the
	/// resolver need not look the name up again.
	/// </summary>
	public class DefaultTypeLiteralNamePreresolved : DefaultTypeLiteralName
	{
		private readonly ICodeCompletionObjectResolution preresolvedResolution;

		/// <exception cref="ArgumentNullException"><paramref name="name"/> or <paramref name="preresolvedResolution"/> is <see langword="null"/>.</exception>
		public DefaultTypeLiteralNamePreresolved(GeneralName name, ICodeCompletionObjectResolution preresolvedResolution)
			: base(name)
		{
			if (preresolvedResolution == null)
			{
				throw new ArgumentNullException("preresolvedResolution");
			}
			this.preresolvedResolution = preresolvedResolution;
		}

		/// <inheritdoc/>
		public override ICodeCompletionObjectResolution PreresolvedResolution
		{
			get
			{
				return preresolvedResolution;
			}
		}
	}
}
