/*
 * Holds nine music segments, indexed by casting a BaltieSound value to int; cloning copies every
 * slot into a new instance.
 */
using System;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// Zvuky hry Baltik
	/// </summary>
	public class BaltieSounds : ICloneable
	{
		[CLSCompliant(false)]
		public DirectX.DirectMusic.MusicSegment this[BaltieSound i]{
			set{
				sound[(int)i] = value;
			}
			get{
				return sound[(int)i];
			}
		}

		public object Clone()
		{
			BaltieSounds newSounds = new BaltieSounds();
			// CopyTo copies references only, so the clone and the original share the same segment
			// objects.
			sound.CopyTo(newSounds.sound,0);
			return newSounds;
		}
		
		private DirectX.DirectMusic.MusicSegment[] sound = new DirectX.DirectMusic.MusicSegment[9];
	}
}
