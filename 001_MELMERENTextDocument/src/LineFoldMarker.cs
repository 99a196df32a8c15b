using System;
using System.Drawing;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Represents a <see cref="IMarker"/> instance that controls a document fold level in a <see cref="ISourceCodeDocument"/> instance.
	/// </summary>
	public class LineFoldMarker: FoldMarker
	{
		/// <summary>
		/// One shared instance is returned for every line fold marker, whatever configuration the
		/// document passes in.
		/// </summary>
		public static readonly TextColorConfiguration ColorConfiguration = new TextColorConfiguration(Color.Gray, Color.White);

		/// <summary>
		/// Initializes a new instance of the <see cref="FoldMarker"/> class using the specified marker group instance and start/end coordinates.
		/// </summary>
		/// <param name="group">The parent marker group.</param>
		/// <param name="start">The start coordinates annotated by this instance.</param>
		/// <param name="end">The end coordinates annotated by this instance.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is a null reference.</exception>
		public LineFoldMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end):
			base(group, start, end)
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
		public LineFoldMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, int zOrder):
			base(group, start, end, zOrder)
		{
		}

		/// <summary>
		/// Gets the appropriate caption for this <see cref="FoldMarker"/> when it gets folded.
		/// </summary>
		/// <param name="defaultCaption">The default caption passed in from the owner document.</param>
		/// <returns>The appropriate caption for this <see cref="FoldMarker"/>.</returns>
		public override string GetCaption(string defaultCaption)
		{
			// The document's default caption is ignored, so every line fold shows the same fixed
			// text.
			return "...";
		}

		/// <summary>
		/// Returns the appropriate color configuration for this <see cref="FoldMarker"/>.
		/// </summary>
		/// <param name="defaultColorConfiguration">The color configuration passed in from the owner document. Not used in this special version.</param>
		/// <returns>The appropriate color configuration for this <see cref="FoldMarker"/>.</returns>
		public override TextColorConfiguration GetColorConfiguration(TextColorConfiguration defaultColorConfiguration)
		{
			return LineFoldMarker.ColorConfiguration;
		}
	}
}
