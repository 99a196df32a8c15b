namespace MELMEREN.XSpace
{
	using Microsoft.DirectX;
	
	/// <summary>
	/// Only None leaves time unbounded; the loop modes wrap time into whole multiples of the
	/// length.
	/// </summary>
	public enum XAnimationLoop
	{
		/// <summary>Animates from -inf to +inf.</summary>
		None,

		/// <summary>Animates from 0 to <c>length * (k + 1 - 1/2^24)</c>, k ∈ {-1, 0, 1, ...}; in every subinterval the animation function is animated only once.</summary>
		Forward,

		/// <summary>Animates from 0 to <c>length * (k + 1 - 1/2^24)</c>, k ∈ {-1, 0, 1, ...}; the animation function in every subinterval is animated only once in backward orientation.</summary>
		Backward,

		/// <summary>Animates from 0 to <c>length * (k + 1 - 1/2^24)</c>, k ∈ {-1, 0, 1, ...}; functions are animated in both directions (forward, backward, forward, ...).</summary>
		PingPong
	}
}
