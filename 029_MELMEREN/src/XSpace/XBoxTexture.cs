namespace MELMEREN.XSpace
{
	/// <summary>
	/// Each member names the opposite side to its texture viewpoint, as the summaries state.
	/// </summary>
	public enum XBoxTexture
	{
		/// <summary>Texture at viewpoint left.</summary>
		Right,
		/// <summary>Texture at viewpoint right.</summary>
		Left,
		/// <summary>Texture at viewpoint bottom.</summary>
		Top,
		/// <summary>Texture at viewpoint top.</summary>
		Bottom,
		/// <summary>Texture at viewpoint back.</summary>
		Front,
		/// <summary>Texture at viewpoint front.</summary>
		Back,
		/// <summary>Minimal value; valid.</summary>
		Min = 0,
		/// <summary>Maximal value; valid.</summary>
		Max = Back,
		/// <summary>Number of valid values.</summary>
		Count = 6
	}
}
