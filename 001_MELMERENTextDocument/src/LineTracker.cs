using System;
using System.Collections.Generic;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Provides <see cref="LineSection"/> for the document.
	/// </summary>
	public class LineTracker : ISynchronized
	{
		private readonly IReaderWriterLock syncLock;
		private readonly ILineSectionFactory lineSectionFactory;
		private readonly ILineDelimiterService lineDelimiterService;
		/// <summary>
		/// Never empty. The constructor adds one section, so GetIndexForOffset always has an
		/// element to land on.
		/// </summary>
		private readonly List<LineSection> lineSections;
		
		private int textLength;
		/// <summary>
		/// Sections from this index on have not yet received offsetCorrectionDelta. The delta is
		/// applied lazily when a later replace reaches them.
		/// </summary>
		private int offsetCorrectionStartSection = 1;
		internal int offsetCorrectionDelta;
		
		/// <summary>
		/// Initializes an instance of <see cref="LineTracker"/>.
		/// </summary>
		/// <param name="syncLock">The synchronization object used for synchronizing access
		/// to the line tracker.</param>
		/// <param name="lineSectionFactory">The <see cref="ILineSectionFactory"/> used
		/// when needing a new <see cref="LineSection"/> instance.</param>
		/// <param name="lineDelimiterService">The <see cref="ILineDelimiterService"/>
		/// used when spliting the text into <see cref="LineSection"/>s.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="syncLock"/> is <c>Null</c> or
		/// <paramref name="lineSectionFactory"/> is <c>Null</c> or
		/// <paramref name="lineDelimiterService"/> is <c>Null</c>.
		/// </exception>
		public LineTracker(
			IReaderWriterLock syncLock, 
			ILineSectionFactory lineSectionFactory, 
			ILineDelimiterService lineDelimiterService)
		{
			if (syncLock == null)
				throw new ArgumentNullException("syncLock");
				
			if (lineSectionFactory == null)
				throw new ArgumentNullException("lineSectionFactory");

			if (lineDelimiterService == null)
				throw new ArgumentNullException("lineDelimiterService");
			
			this.syncLock = syncLock;
			this.lineSectionFactory = lineSectionFactory;
			this.lineDelimiterService = lineDelimiterService;
			
			lineSections = new List<LineSection>();
			lineSections.Add(this.lineSectionFactory.Create(this));
		}
		
		#region ISynchronized Members

		/// <inherit-doc/>
		public IReaderWriterLock SyncLock
		{
			get {return syncLock;}
		}
		#endregion
		
		/// <summary>
		/// Gets the total text length.
		/// </summary>
		/// <remarks>Synchronization is used.</remarks>
		public int TextLength
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					return textLength;
				}
			}
		}
		
		/// <summary>
		/// Gets the number of <see cref="LineSection"/>s contained in current line tracker.
		/// </summary>
		/// <remarks>Synchronization is used.</remarks>
		public int Count
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					return lineSections.Count;
				}
			}
		}
		
		/// <summary>
		/// Gets the <see cref="LineSection"/> for the specified index.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/>
		/// is negative or greather then <c>Count - 1</c>.
		/// </exception>
		/// <remarks>
		/// Synchronization is used. Added, removed or in any way updated <see cref="LineSection"/>
		/// is visible for other threads only inside of a synchronized code region.
		/// </remarks>
		public LineSection this[int index]
		{
			get
			{
				using (SyncLock.AcquireReader())
				{		
					return lineSections[index];
				}
			}
		}
		
		/// <summary>
		/// Replaces text in the line tracking collection by synchronizing the
		/// <see cref="LineSection"/>s.
		/// </summary>
		/// <param name="atOffset">The start of text to be replaced.</param>
		/// <param name="length">The length of text to be replaced.</param>
		/// <param name="withText">The text to replace the range with.</param>
		/// <exception cref="ArgumentNullException"><paramref name="withText"/>
		/// is Null.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="atOffset"/>
		/// is negative, greather then <see cref="TextLength"/> or sum of <paramref name="atOffset"/>
		/// and <paramref name="length"/> is greather then <see cref="TextLength"/>.
		/// </exception>		
		/// <remarks>Synchronization is used.</remarks>
		public void Replace(int atOffset, int length, string withText)
		{
			if (atOffset < 0)
				throw new ArgumentOutOfRangeException("atOffset");
				
			int total = atOffset + length;
		
			using (SyncLock.AcquireWriter())
			{
				if (total < atOffset || total > textLength)
					throw new ArgumentOutOfRangeException("length");
				
				if (withText == null)
					throw new ArgumentNullException("withText");
			
				// Both indices are found before any section changes, since the loop below reuses
				// and removes sections by index.
				int sectionIndex0 = GetIndexForOffset(atOffset);
				int sectionIndex1 = GetIndexForOffset(total);
			
				LineSection section0 = lineSections[sectionIndex0];
				LineSection section1 = lineSections[sectionIndex1];
				
				// we are now behind the last changed character,
				// update the line bunch before that position (because they need just delta correction)
				while (offsetCorrectionStartSection < sectionIndex0)
				{
					LineSection updateSection = lineSections[offsetCorrectionStartSection];
					updateSection.SetDelta(offsetCorrectionDelta, false);
					offsetCorrectionStartSection++;
				}
		
				// replace the text within the first and the last section
				int oldDelimiterLength = section1.DelimiterLength;
				
				// calculate the new length of the first section
				int newLength = section1.Offset + section1.Length - section0.Offset;
				newLength    -= length;
				
				int startOffset = section0.Offset;
				sectionIndex0++;

				int currentOffset = 0;
				atOffset -= startOffset;
				int newDelimiterOffset;
				int newDelimiterLength;
				// Each delimiter in withText closes one section. Old sections in the edited range
				// are reused first, and new ones are inserted only when those run out.
				while (lineDelimiterService.FindDelimiter(withText, currentOffset, out newDelimiterOffset, out newDelimiterLength))
				{
					newDelimiterOffset += newDelimiterLength;
					int thisSectionLength = newDelimiterOffset - currentOffset;
					
					section0.Set(startOffset, atOffset + thisSectionLength, newDelimiterLength, false);
					newLength -= atOffset;
				
					startOffset += atOffset + thisSectionLength;
					atOffset = 0;
			
					currentOffset = newDelimiterOffset;
					
					// reuse the next old section or create a new one
					if (sectionIndex0 <= sectionIndex1)
						section0 = lineSections[sectionIndex0++];
					else
					{
						section0 = lineSectionFactory.Create(this);
						
						lineSections.Insert(sectionIndex0++, section0);
					}
				}
				
				// set the final line
				section0.Set(startOffset, newLength + withText.Length - currentOffset, oldDelimiterLength, false);
				
				// delete the old stuff
				if (sectionIndex0 <= sectionIndex1)
					lineSections.RemoveRange(sectionIndex0, sectionIndex1 - sectionIndex0 + 1);
			
				// Shifts the correction start by the number of removed sections, but never lets it
				// fall before the first section after the edit.
				offsetCorrectionStartSection -= sectionIndex1 - sectionIndex0 + 1;
				if (offsetCorrectionStartSection < sectionIndex0)
					offsetCorrectionStartSection = sectionIndex0;
				
				// the incoming new text has changed by withText.Length
				length -= withText.Length;
				// so we have to update the offsets for the rest:
				// update the delta for all following sections that need an update,
				// and drag their non-delta sections offset to the correct values
			
				atOffset = -offsetCorrectionDelta;
				// Sections between the edit and the old correction start are rebased against the
				// old delta, so one combined delta then applies from sectionIndex0 on.
				for (int i = sectionIndex0; i < offsetCorrectionStartSection; ++i)
				{
					LineSection ls = lineSections[i];
					ls.SetDelta(atOffset, true);
				}
			
				offsetCorrectionStartSection = sectionIndex0;
				// Here length is the removed count minus the inserted count. Replacing 3
				// characters with 5 gives -2, so the delta and textLength each grow by 2.
				offsetCorrectionDelta -= length;
				
				textLength -= length;
			}
		}
		
		/// <summary>
		/// Translates the specified offset into line and character indices.
		/// </summary>
		/// <param name="offset">The offset of the text buffer to be translated.</param>
		/// <param name="lineIndex">Output line index.</param>
		/// <param name="charIndex">Output character index.</param>
		public void TranslateOffset(int offset, out int lineIndex, out int charIndex)
		{
			int contentLength;

			using (SyncLock.AcquireReader())
			{					
				if (offset < 0 || offset > textLength)
					throw new ArgumentOutOfRangeException("offset");
				
				LineSection ls = this[lineIndex = GetIndexForOffset(offset)];
				
				offset -= ls.Offset;				
				contentLength = ls.Length - ls.DelimiterLength;
			}
			
			// The character index is clamped into [0, contentLength], so an offset inside a
			// delimiter maps to the line end.
			charIndex = offset >= 0 ? (offset < contentLength ? offset : contentLength) : 0;
		}
		
		private int GetIndexForOffset(int offset)
		{
			// binary search the correct linesection

			int min = 0, max = lineSections.Count - 1, pos;
			
			// A binary search over section start offsets. An exact match returns at once.
			while (min < max)
			{
				pos = (min + max) / 2;
				int cmp = lineSections[pos].Offset;
				
				if (cmp == offset)
					return pos;
				else if (offset < cmp)
					max = pos - 1;
				else
					min = pos + 1;
			}
			
			LineSection ls = lineSections[min];
			offset -= ls.Offset;
			
			// The search can stop one section past the offset; this steps back to the section that
			// contains it.
			if (offset < 0)
				return min - 1;
					
			return min;
		}
	}
}
