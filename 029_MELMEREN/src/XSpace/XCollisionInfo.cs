using System;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// What is known about a collision of two sprites whose bounding boxes overlap: since when
	/// they overlap, and whether a handler has dealt with it in the current pass.
	/// </summary>
	public class XCollisionInfo
	{
		/// <summary>
		/// World time at which the boxes began to overlap.
		/// </summary>
		public double Time;

		/// <summary>
		/// Set by a collision handler that dealt with the collision; cleared before each pass.
		/// </summary>
		public bool Handled;

		/// <summary>
		/// Clears the state of the previous pass before the handlers are called again.
		/// </summary>
		public void ResetBeforeHandling()
		{
			Handled = false;
		}
	}
}
