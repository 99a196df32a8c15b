using MELMEREN.TextDocument.Editor;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// A base class for a default implementation of the <see cref="IHighlightingOpenSpanValue"/> interface.
	/// </summary>
	public abstract class DefaultOpenSpanValue: IHighlightingOpenSpanValue
	{
		private readonly string	name;

	    /// <summary>
	    /// Initialize a new instance of the <see cref="DefaultOpenSpanValue"/> class using the specified name.
	    /// </summary>
	    /// <param name="name">The name of this instance.</param>
	    /// <exception cref="System.ArgumentNullException"><paramref name="name"/> is a null reference.</exception>
		protected DefaultOpenSpanValue(string name)
		{
			// The name is what ToString returns, so null is rejected here.
			if (name == null) throw new System.ArgumentNullException("name");

			this.name = name;
		}

	    /// <summary>
	    /// Returns the name of this instance.
	    /// </summary>
	    public override string ToString() {
	        return this.name;
	    }
	}
}
