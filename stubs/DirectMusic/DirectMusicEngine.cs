// Stands in for the native DirectMusic performance and DirectSound device (CoCreateInstance of
// DirectMusicPerformance8/Loader8 and their calls): objects are blocks of unmanaged memory holding
// the plain state of NativeInterfaces.cs, reference counted like COM objects. No sound is played.
using System;
using System.Runtime.InteropServices;

public static unsafe class DirectMusicEngine
{
	private static T* Create<T>() where T : unmanaged
	{
		T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
		*p = default(T);
		*(int*)p = 1; // RefCount, the first field of every interface block
		return p;
	}

	/// <summary>Adds a reference to a COM object (IUnknown::AddRef).</summary>
	public static void AddRef(void* obj)
	{
		if (obj != null)
			++*(int*)obj;
	}

	/// <summary>Drops a reference (IUnknown::Release); the last one frees the object.</summary>
	public static void Release(void* obj)
	{
		if (obj != null && --*(int*)obj == 0)
			Marshal.FreeHGlobal((IntPtr)obj);
	}

	/// <summary>Loads a segment from sound data in memory (IDirectMusicLoader8::GetObject).</summary>
	public static IDirectMusicSegment8* LoadSegment(IntPtr data, int length)
	{
		if (data == IntPtr.Zero || length < 0)
			throw new COMException("DMUS_E_LOADER_FAILEDOPEN", unchecked((int)0x88781170));
		IDirectMusicSegment8* s = Create<IDirectMusicSegment8>();
		s->Length = length;
		return s;
	}

	/// <summary>Copies a segment, playing from <paramref name="start"/> (IDirectMusicSegment8::Clone).</summary>
	public static IDirectMusicSegment8* CloneSegment(IDirectMusicSegment8* segment, int start, int end)
	{
		IDirectMusicSegment8* s = Create<IDirectMusicSegment8>();
		s->Length = segment->Length;
		s->StartPoint = start;
		return s;
	}

	/// <summary>Starts a segment on an audio path, or on the default path when it is null
	/// (IDirectMusicPerformance8::PlaySegmentEx).</summary>
	public static IDirectMusicSegmentState8* PlaySegment(IDirectMusicSegment8* segment, IDirectMusicAudioPath* path)
	{
		if (segment == null)
			throw new ArgumentNullException("segment");
		IDirectMusicSegmentState8* state = Create<IDirectMusicSegmentState8>();
		state->StartPoint = segment->StartPoint;
		return state;
	}

	/// <summary>Makes an audio path (IDirectMusicPerformance8::CreateStandardAudioPath).</summary>
	public static IDirectMusicAudioPath* CreateAudioPath(int type, int channelCount, bool activate)
	{
		if (channelCount <= 0)
			throw new ArgumentOutOfRangeException("channelCount");
		IDirectMusicAudioPath* p = Create<IDirectMusicAudioPath>();
		p->Type = type;
		p->ChannelCount = channelCount;
		p->Active = activate;
		return p;
	}

	/// <summary>The output buffer of a path (IDirectMusicAudioPath::GetObjectInPath, IID_IDirectSoundBuffer8).</summary>
	public static IDirectSoundBuffer8* GetBuffer(IDirectMusicAudioPath* path)
	{
		return Create<IDirectSoundBuffer8>();
	}

	/// <summary>The 3D buffer of a path (IDirectMusicAudioPath::GetObjectInPath, IID_IDirectSound3DBuffer).</summary>
	public static IDirectSound3DBuffer* Get3DBuffer(IDirectMusicAudioPath* path)
	{
		return Create<IDirectSound3DBuffer>();
	}

	/// <summary>The listener of the primary buffer (IDirectSoundBuffer::QueryInterface, IID_IDirectSound3DListener).</summary>
	public static IDirectSound3DListener* GetListener()
	{
		return Create<IDirectSound3DListener>();
	}
}
