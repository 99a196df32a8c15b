using System;
using System.Collections.Generic;
using System.IO;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The sounds playing in a world (e.g. the music under a pupil's program): each one added is
	/// found by <see cref="XFileResourceLocator"/> and starts playing at once.
	/// </summary>
	public class XAudioTable
	{
		private readonly XSprite root;
		private readonly List<XAudioController> audios = new List<XAudioController>();

		/// <summary>Creates the table of the world under <paramref name="root"/>.</summary>
		public XAudioTable(XSprite root)
		{
			if (root == null) throw new ArgumentNullException("root");
			this.root = root;
		}

		/// <summary>The sprite the table's sounds belong to.</summary>
		public XSprite Root
		{
			get { return root; }
		}

		/// <summary>
		/// Starts playing the sound file <paramref name="fileName"/> and keeps it in the table.
		/// </summary>
		/// <exception cref="FileNotFoundException">The file is in none of the find folders.</exception>
		public XAudioController AddAudio(string fileName)
		{
			if (fileName == null) throw new ArgumentNullException("fileName");
			string path = XFileResourceLocator.FindFile(fileName);
			if (path == null) throw new FileNotFoundException(new FileNotFoundException().Message, fileName);
			XAudioController audio = XAudioController.Open(path, true);
			lock (audios) {
				audios.Add(audio);
			}
			return audio;
		}
	}
}
