// Stands in for the native DirectMusic/DirectSound COM interfaces (dmusic.h, dsound.h) that the
// 020 wrappers point to. Each is the plain state the stand-in engine keeps for one object.

/// <summary>A loaded music segment (IDirectMusicSegment8).</summary>
public struct IDirectMusicSegment8
{
	public int RefCount;
	/// <summary>Length of the segment's sound data in bytes.</summary>
	public int Length;
	/// <summary>Bar at which playing starts.</summary>
	public int StartPoint;
}

/// <summary>A playing instance of a segment (IDirectMusicSegmentState8).</summary>
public struct IDirectMusicSegmentState8
{
	public int RefCount;
	public int StartPoint;
}

/// <summary>An audio path (IDirectMusicAudioPath).</summary>
public struct IDirectMusicAudioPath
{
	public int RefCount;
	public int Type;
	public int ChannelCount;
	public bool Active;
}

/// <summary>The output buffer of an audio path (IDirectSoundBuffer8).</summary>
public struct IDirectSoundBuffer8
{
	public int RefCount;
	public int Volume;
}

/// <summary>The 3D buffer of a 3D audio path (IDirectSound3DBuffer).</summary>
public struct IDirectSound3DBuffer
{
	public int RefCount;
	public float PositionX, PositionY, PositionZ;
	public float VelocityX, VelocityY, VelocityZ;
	public float ConeX, ConeY, ConeZ;
}

/// <summary>The listener of the 3D sound (IDirectSound3DListener).</summary>
public struct IDirectSound3DListener
{
	public int RefCount;
	public float PositionX, PositionY, PositionZ;
	public float VelocityX, VelocityY, VelocityZ;
	public float FrontX, FrontY, FrontZ, TopX, TopY, TopZ;
	/// <summary>Settings are deferred until committed.</summary>
	public bool Deferred;
}
