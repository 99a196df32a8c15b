namespace MELMEREN.XSpace
{
	/// <summary>
	/// Selects whether objects outside the view are skipped.
	/// </summary>
	public enum XCullingTechniques
	{
		/// <summary>No culling.
		/// </summary>
		None,

		/// <summary>View frustum culling.
		/// </summary>
		ViewFrustumCulling
	}

}
