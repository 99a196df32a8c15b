/*
 * Holds a code completion object, a text location and a using-directive flag in an immutable
 * context. The full constructor rejects a null object or location, and any object whose
 * classification Utility.IsResolutionObject refuses. The shorter constructors fill in the rest:
 * the location defaults to the start of the object's region, and the flag defaults to false.
 */
#region using directives

using System;


#endregion

namespace MELMEREN.CodeCompletion
{
	[System.Diagnostics.DebuggerStepThrough()]
	public sealed class ResolutionContext
	{
		private readonly ICodeCompletionObject @object;
		private readonly TextLocation location;
		private readonly bool usingDirectiveMode;

		[System.Diagnostics.DebuggerStepThrough()]
		private static ICodeCompletionObject CheckForNull(ICodeCompletionObject @object)
		{
			if (@object == null)
				throw new ArgumentNullException("object");
			return @object;
		}

		/// <summary>
		/// CheckForNull runs inside the chained call so that a null object raises
		/// ArgumentNullException rather than a NullReferenceException when its Location is read.
		/// </summary>
		public ResolutionContext(ICodeCompletionObject @object) :
      this(@object, CheckForNull(@object).Location.Region.Start) { }

    public ResolutionContext(ICodeCompletionObject @object, TextLocation location) :
      this(@object, location, false) { }

		public ResolutionContext(ICodeCompletionObject @object, TextLocation location, bool usingDirectiveMode)
		{
			if (@object == null)
				throw new ArgumentNullException("object");
			if (location == null)
				throw new ArgumentNullException("location");
			if (!Utility.IsResolutionObject(@object.Classification))
				throw new ArgumentException("Variable or value CC object is not allowed to be the resolution object.", "object");

			this.@object = @object;
			this.location = location;
			this.usingDirectiveMode = usingDirectiveMode;
		}

		public ICodeCompletionObject Object { get { return this.@object; } }

		public TextLocation Location { get { return this.location; } }

		public bool UsingDirectiveMode { get { return this.usingDirectiveMode; } }
	}
}
