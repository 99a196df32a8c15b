using System;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Represents a <see cref="IMarker"/> instance that controls a document fold level in a <see cref="ISourceCodeDocument"/> instance.
	/// </summary>
	public class FoldMarker: AbstractMarker
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FoldMarker"/> class using the specified marker group instance and start/end coordinates.
		/// </summary>
		/// <param name="group">The parent marker group.</param>
		/// <param name="start">The start coordinates annotated by this instance.</param>
		/// <param name="end">The end coordinates annotated by this instance.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is a null reference.</exception>
		public FoldMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end):
			base(group, start, end, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FoldMarker"/> class using the specified marker group instance, start/end coordinates and Z-Order value.
		/// </summary>
		/// <param name="group">The parent marker group.</param>
		/// <param name="start">The start coordinates annotated by this instance.</param>
		/// <param name="end">The end coordinates annotated by this instance.</param>
		/// <param name="zOrder">The Z-order priority of this instance.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is a null reference.</exception>
		public FoldMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, int zOrder):
			base(group, start, end, zOrder)
		{
		}

		/// <summary>
		/// Gets the appropriate caption for this <see cref="FoldMarker"/> when it gets folded.
		/// </summary>
		/// <param name="defaultCaption">The default caption passed in from the owner document.</param>
		/// <returns>The appropriate caption for this <see cref="FoldMarker"/>.</returns>
		public virtual string GetCaption(string defaultCaption)
		{
			// The base class passes the document's default caption through unchanged.
			return defaultCaption;
		}

		/// <summary>
		/// Returns the appropriate color configuration for this <see cref="FoldMarker"/>.
		/// </summary>
		/// <param name="defaultColorConfiguration">The color configuration passed in from the owner document.</param>
		/// <returns>The appropriate color configuration for this <see cref="FoldMarker"/>.</returns>
		public virtual TextColorConfiguration GetColorConfiguration(TextColorConfiguration defaultColorConfiguration)
		{
			// The document's colours are used unless a derived marker overrides this.
			return defaultColorConfiguration;
		}
	}
}
