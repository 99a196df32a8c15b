using System;

namespace MELMEREN.TextDocument
{

	/// <summary>
	/// Enumerates through an <see cref="IHighlightingDecorator"/> and
	/// formats output using an <see cref="IDecoratorFormatter"/>.
	/// </summary>
	public sealed class DecoratorStreamer
	{
		/// <summary>
		/// Standard constructor.
		/// </summary>
		public DecoratorStreamer()
		{
		}

		/// <summary>
		/// Enumerates through an <see cref="IHighlightingDecorator"/> and
		/// formats output using an <see cref="IDecoratorFormatter"/>.
		/// </summary>
		/// <param name="decorator">decorator to enumerate</param>
		/// <param name="formatter">formatter used to format output</param>
		public void Enumerate(IHighlightingDecorator decorator, IDecoratorFormatter formatter)
		{
			if (decorator == null)
			{
				throw new ArgumentNullException("decorator");
			}

			if (formatter == null)
			{
				throw new ArgumentNullException("formatter");
			}

			int a, b;
			string lineText;
			IHighlightedWordCollection lineHitSection = null;
			// The reader lock on the decorator is held for the whole walk, so the line list cannot
			// change between the count check and the indexing below.
			lock (decorator.SyncLock.AcquireReader())
			{
				for (a = 0; a < decorator.Lines.Count; a++)
				{
					// A separator goes only between lines, never before the first or after the
					// last; an empty decorator produces no output.
					if (a != 0)
						formatter.WriteLine();

					lineHitSection = decorator.Lines[a];
					lock (lineHitSection.SyncLock.AcquireReader())
					{
						for (b = 0; b < lineHitSection.Count; b++)
						{
							// Each word's index and length are taken as positions within the
							// matching text line, so the word collection and the text lines must
							// stay in step.
							lineText = decorator.Text.Lines[a].Substring(
								lineHitSection[b].Index,
								lineHitSection[b].Length);
							formatter.WriteWord(lineText, lineHitSection[b].Configuration);
						}
					}
				}
			}
		}
	}
}
