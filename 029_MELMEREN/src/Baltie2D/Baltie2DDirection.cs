namespace MELMEREN.Baltie2D
{
	/// <summary> Represents possible orientations of a <see cref="Baltie2D"/>.</summary>
	public enum Baltie2DDirection
	{
		/// <summary>Direction is derotated by 90 degrees to left.</summary>
		North,
		/// <summary>Normal direction (identity).</summary>
		East,
		/// <summary>Direction is rotated by 90 degrees to right.</summary>
		South,
		/// <summary>Direction is rotated by 180 degrees.</summary>
		West,
		/// <summary>Same as <see cref="East"/>: facing right.</summary>
		Right = East
	}
}
