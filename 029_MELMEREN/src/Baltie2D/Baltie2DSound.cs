namespace MELMEREN.Baltie2D
{
	/// <summary> 
	/// <see cref="Baltie2D"/> sounds.
	/// </summary>
	public enum Baltie2DSound
	{
		/// <summary>A <see cref="Baltie2D"/> is getting visible.</summary>
		Show,
		/// <summary>A <see cref="Baltie2D"/> is getting invisible.</summary>
		Hide,
		/// <summary>A <see cref="Baltie2D"/> moves forward one tile.</summary>
		Step,
		/// <summary>A <see cref="Baltie2D"/> turns to left.</summary>
		TurnLeft,
		/// <summary>A <see cref="Baltie2D"/> turns to right.</summary>
		TurnRight,
		/// <summary>A <see cref="Baltie2D"/> sleeps.</summary>
		Wait,
		/// <summary>A <see cref="Baltie2D"/> places a <see cref="Cloudlet2D"/>.</summary>
		Conjure,
		/// <summary>A <see cref="Baltie2D"/> places a <see cref="Cloudlet2D"/> and does not use a thought balloon.</summary>
		ConjureWithoutCloudlet,
		/// <summary>
		/// A <see cref="Baltie2D"/> failed because of its internal error.
		/// </summary>
		ErrorMessage,

		/// <summary>Minimal value; valid.</summary>
		Min = Show,
		/// <summary>Maximal value; valid.</summary>
		Max = ErrorMessage,
	};
}
