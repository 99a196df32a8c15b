using System;
namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// This class contains sounds that the baltie knows to play.
	/// </summary>
	public class Baltie2DSounds : ICloneable
	{	
		public Baltie2DSounds(){}

		/// <summary>
		/// Indexed by the Baltie2DSound value cast to int, so values must fall in 0..8.
		/// </summary>
		private MELMEREN.DirectX.DirectMusic.MusicSegment[] sound = new MELMEREN.DirectX.DirectMusic.MusicSegment[9];
		
		public MELMEREN.DirectX.DirectMusic.MusicSegment this[Baltie2DSound i]
		{
			get { return sound[(int)i]; }
			set { sound[(int)i] = value; }
		}

		#region ICloneable Members

		/// <summary>
		/// Clones this sound object. The sound segments themselves are shared, not cloned.
		/// </summary>
		public object Clone()
		{
			Baltie2DSounds sounds = new Baltie2DSounds();
			// A shallow copy: both objects refer to the same MusicSegment instances.
			this.sound.CopyTo(sounds.sound, 0);
			return sounds;
		}

		#endregion
	}
}
