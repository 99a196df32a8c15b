using System;

using Microsoft.DirectX.DirectSound;
using Microsoft.DirectX;


namespace MELMEREN.DirectX.DirectMusic
{
	/// <summary>
	/// The optional audio features.
	/// </summary>
	/// <remarks>
	/// To specify multiple features, use the logical OR operator.
	///
	/// The audio synthesis features wanted for the audio system.
	/// This can be any combination of the values listed below.
	///			1            DMUS_AUDIOF_3D- 3-D sound features (including EAX(r) and Directsound 3-D buffers)
	///			2            DMUS_AUDIOF_ENVIRON -Environmental audio features (including EAX(r) and I3DL2)
	///			4            DMUS_AUDIOF_EAX (EAX + 3D) - EAX(r) sound (Host based only)
	///			8            DMUS_AUDIOF_DMOS - Supports Directsound Media Objects
	///			16           DMUS_AUDIOF_STREAMING - Supports streaming sounds
	///			32           DMUS_AUDIOF_BUFFERS- Supports Directsound buffers (not available with Directsound 3-D)
	/// </remarks>
	[Flags]
	public enum AudioFeature : int
	{
		/// <summary>
		/// Each value is a distinct power of two so features combine with OR without overlapping
		/// bits, and a HasFlag test checks one feature independently of the others.
		/// </summary>
		Space3D = 0x00000001,
		Environment = 0x00000002,
		EAX = 0x00000004,
		DMOs = 0x00000008,
		Streaming = 0x00000010,
		Buffers = 0x00000020,
		/// <summary>
		/// All ORs every defined flag, so its value is 0x3F (63); a feature added later must also
		/// be ORed in here or All will not request it.
		/// </summary>
		All = Space3D | Environment | Buffers | EAX | DMOs | Streaming
	}
}
