#region Comments
//
// MELMEREN.ObjectBrowser.Controls.NameSearchResultItemComparer.cs
//
// Compares two search result items
//
//  $Revision$, $Date$, $Author$
//
#endregion

using System;
using System.Collections;

using MELMEREN.CodeCompletion;

namespace MELMEREN.ObjectBrowser.Controls
{
	/// <summary>
	/// Compares two search result items
	/// </summary>
	public class NameSearchResultItemComparer : IComparer
	{
		public int Compare(object x, object y) {
			SearchResultListItem searchResItemX = (SearchResultListItem)x;
			SearchResultListItem searchResItemY = (SearchResultListItem)y;

			// Items are ordered by their display text using the current culture's string
			// comparison; both arguments must be SearchResultListItem or the cast throws.
			return searchResItemX.Text.CompareTo(searchResItemY.Text);
		}
	}
} //namespace
