using System;
using System.Globalization;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Application-wide helpers for generated programs, such as sounds of the computer's
	/// speaker.
	/// </summary>
	public static class XApplicationUtility
	{
		// Frequencies the speaker can play, as Console.Beep accepts them.
		private const int MinFrequency = 37;
		private const int MaxFrequency = 32767;

		private static readonly string[] toneNames = new string[] { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

		/// <summary>
		/// Plays the standard short beep.
		/// </summary>
		public static void Beep()
		{
			Console.Beep();
		}

		/// <summary>
		/// Plays a tone of <paramref name="frequency"/> hertz for <paramref name="duration"/>
		/// seconds. The frequency is clamped to what the speaker can play, and the call returns
		/// when the tone ends.
		/// </summary>
		public static void Beep(int frequency, float duration)
		{
			int milliseconds = (int)Math.Round(duration * 1000.0);
			if (milliseconds <= 0)
				return;
			Console.Beep(Math.Min(MaxFrequency, Math.Max(MinFrequency, frequency)), milliseconds);
		}

		/// <summary>
		/// Plays a named tone, C1 to B9 (a letter, an optional # or b, and the octave; A4 is
		/// 440 Hz), for <paramref name="duration"/> seconds.
		/// </summary>
		public static void Beep(string toneName, float duration)
		{
			Beep((int)Math.Round(ToneFrequency(toneName)), duration);
		}

		/// <summary>
		/// The frequency of a named tone of the equal-tempered scale with A4 at 440 Hz.
		/// </summary>
		private static double ToneFrequency(string toneName)
		{
			if (toneName == null)
				throw new ArgumentNullException("toneName");
			string name = toneName.Trim();
			if (name.Length < 2)
				throw new ArgumentException(toneName, "toneName");

			int octaveStart = name.Length - 1;
			int octave;
			if (!int.TryParse(name.Substring(octaveStart), NumberStyles.None, CultureInfo.InvariantCulture, out octave) || octave < 1)
				throw new ArgumentOutOfRangeException("toneName", toneName, string.Empty);

			string note = name.Substring(0, octaveStart).ToUpperInvariant();
			int shift = 0;
			if (note.Length == 2 && note[1] == 'B')
			{
				// A flat is the semitone below: Eb is D#.
				note = note.Substring(0, 1);
				shift = -1;
			}
			int semitone = Array.IndexOf(toneNames, note);
			if (semitone < 0)
				throw new ArgumentOutOfRangeException("toneName", toneName, string.Empty);

			// Semitones from A4, which is number 57 counting from C0.
			int fromA4 = octave * 12 + semitone + shift - 57;
			return 440.0 * Math.Pow(2.0, fromA4 / 12.0);
		}
	}
}
