using System;
using MELMEREN.DirectX.DirectMusic;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A sound file loaded for playing on the default audio path: the program starts and stops
	/// it as a whole.
	/// </summary>
	public class XAudioController : IDisposable
	{
		private readonly MusicSegment segment;
		private MusicSegmentState state;

		private XAudioController(MusicSegment segment)
		{
			this.segment = segment;
		}

		/// <summary>
		/// Loads the sound file <paramref name="fileName"/>, initializing the audio engine when
		/// needed; with <paramref name="play"/> it starts playing at once.
		/// </summary>
		public static XAudioController Open(string fileName, bool play)
		{
			if (fileName == null) throw new ArgumentNullException("fileName");
			if (!Audio.IsInitialized)
				Audio.Initialize();
			XAudioController controller = new XAudioController(new MusicSegment(fileName));
			if (play)
				controller.Play();
			return controller;
		}

		/// <summary>
		/// The loaded sound.
		/// </summary>
		public MusicSegment Segment
		{
			get { return segment; }
		}

		/// <summary>
		/// The sound as it plays since the last <see cref="Play"/>; null before.
		/// </summary>
		public MusicSegmentState State
		{
			get { return state; }
		}

		/// <summary>
		/// Plays the sound from its start.
		/// </summary>
		public void Play()
		{
			lock (this) {
				state = segment.Play();
			}
		}

		public void Dispose()
		{
			segment.Dispose();
		}
	}
}
