namespace MELMEREN.Baltie
{
	/// <summary>
	/// <see cref="Baltie3D"/> sounds.
	/// </summary>
	public enum BaltieSound:int
	{
		/// <summary> A <see cref="Baltie3D"/> is getting visible.</summary>
		Show,
		/// <summary> A <see cref="Baltie3D"/> is getting invisible.</summary>
		Hide,
		/// <summary> A <see cref="Baltie3D"/> moves forward one tile.</summary>
		Step,
		/// <summary> A <see cref="Baltie3D"/> turns to left.</summary>
		TurnLeft,
		/// <summary> A <see cref="Baltie3D"/> turns to right.</summary>
		TurnRight,
		/// <summary> A <see cref="Baltie3D"/> sleeps.</summary>
		Wait,
		/// <summary> A <see cref="Baltie3D"/> places a <see cref="Cloudlet3D"/>.</summary>
		Conjure,
		/// <summary> A <see cref="Baltie3D"/> places a <see cref="Cloudlet3D"/> and does not use a thought balloon.</summary>
		ConjureWithoutCloudlet,
		/// <summary>
		/// A <see cref="Baltie3D"/> failed because of its internal error.
		/// </summary>
		ErrorMessage,

		/// <summary>Minimal value; valid.</summary>
		Min = BaltieSound.Show,
		/// <summary>Maximal value; valid.</summary>
		Max = BaltieSound.ErrorMessage,
	};
}
