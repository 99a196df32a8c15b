using System;
using System.Collections;

using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>A class that makes a snapshot of the current project.</summary>
	public class Snapshot
	{
		/// <summary>The cloned glyphs of the snapshot.</summary>
		private System.Collections.ArrayList list;

		/// <summary>Initializes a new instance of the <see cref="Snapshot"/> class.</summary>
		private Snapshot()
		{
			// The constructor is private, so only FromGlyphs creates snapshots.
			this.list = new ArrayList();
		}

		/// <summary>Compares this snapshot with another one.</summary>
		/// <param name="snapshot">The other snapshot.</param>
		/// <param name="s">The match settings.</param>
		/// <returns><c>true</c> if both snapshots are equal; otherwise <c>false</c>.</returns>
		public bool Compare(Snapshot snapshot, IconCommandMatchSettings s)
		{
            if (snapshot == null)
            {
                throw new ArgumentNullException("snapshot");
            }

			// Different counts mean unequal, without looking at any glyph.
			if (this.list.Count != snapshot.list.Count)
			{
				return false;
			}

			for (int i = 0; i < this.list.Count; i++)
			{
                // The same reference, or null on both sides, counts as equal and skips Matchs.
                if (this.list[i] != snapshot.list[i])
                {
                    // A null on only one side means unequal.
                    if (this.list[i] == null)
                    {
                        return false;
                    }

                    if (snapshot.list[i] == null)
                    {
                        return false;
                    }
                    // Glyphs are compared by position, so the same glyphs in a different order
                    // compare unequal.
                    if (!((Glyph)this.list[i]).Matchs((Glyph)snapshot.list[i], s))
					{
						return false;
					}
                }
			}
			return true;
		}

		/// <summary>Compares this snapshot with another one.</summary>
		/// <param name="snapshot">The other snapshot.</param>
		/// <returns><c>true</c> if both snapshots are equal; otherwise <c>false</c>.</returns>
		public bool Compare(Snapshot snapshot)
		{
			// The default comparison uses only the Layout match option.
			IconCommandMatchSettings settings = new IconCommandMatchSettings(
				IconCommandMatchOptions.Layout);

			return this.Compare(snapshot, settings);
		}

		/// <summary>Creates a snapshot from the given glyphs.</summary>
		/// <param name="glyphs">The glyphs.</param>
		/// <returns>A snapshot.</returns>
		public static Snapshot FromGlyphs(params Glyph[] glyphs)
		{
            if (glyphs == null)
            {
                throw new ArgumentNullException("glyphs");
            }
            return Snapshot.FromGlyphs(glyphs.GetEnumerator());
		}

        /// <summary>Creates a snapshot from the given glyphs.</summary>
        /// <param name="enumerator">The glyphs.</param>
        /// <returns>A snapshot.</returns>
        public static Snapshot FromGlyphs(IEnumerator enumerator)
        {
            if (enumerator == null)
            {
                throw new ArgumentNullException("enumerator");
            }

            Snapshot snapshot = new Snapshot();

            // Reset makes a partly used enumerator start over. An enumerator that does not support
            // Reset throws here.
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                Glyph glyph = (Glyph)enumerator.Current;
                if (glyph != null)
                {
                    // Clones are stored rather than the live glyphs.
                    snapshot.list.Add(glyph.Clone());
                }
                else
                {
                    // A null is kept as a placeholder so that positions still line up with the
                    // source.
                    snapshot.list.Add(null);
                }
            }
            return snapshot;
        }
    }
}
