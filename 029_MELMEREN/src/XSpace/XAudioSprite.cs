using System;
using MELMEREN.DirectX.DirectMusic;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A sprite that sounds: the segments it plays come out of a 3D audio path placed at the
	/// sprite's position in the world, so they are heard from where the sprite is.
	/// </summary>
	public class XAudioSprite : XSprite
	{
		private AudioPath3D path;
		private int volume = Audio.VolumeMax;

		/// <summary>
		/// Attenuation of the sprite's sound in hundredths of a decibel
		/// (<see cref="Audio.VolumeMax"/> is full volume).
		/// </summary>
		public int Volume
		{
			get { return volume; }
			set
			{
				lock (SyncRoot) {
					volume = value;
					if (path != null)
						path.Volume = value;
				}
			}
		}

		/// <summary>
		/// Plays <paramref name="segment"/> from the sprite's position.
		/// </summary>
		public MusicSegmentState Play(MusicSegment segment)
		{
			if (segment == null) throw new ArgumentNullException("segment");
			lock (SyncRoot) {
				if (path == null) {
					path = new AudioPath3D();
					path.Volume = volume;
				}
				path.Position = WorldPosition;
				return segment.Play(path);
			}
		}

		/// <summary>
		/// Moves with the sprite and keeps the audio path at its world position.
		/// </summary>
		protected override void AutoAnimate(double time, double timeDiff)
		{
			base.AutoAnimate(time, timeDiff);
			if (path != null)
				path.Position = WorldPosition;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && path != null) {
				path.Dispose();
				path = null;
			}
			base.Dispose(disposing);
		}
	}
}
