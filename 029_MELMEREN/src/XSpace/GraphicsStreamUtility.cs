namespace MELMEREN.XSpace
{
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using static Microsoft.DirectX.Direct3D.CustomVertex;
	using MELMEREN.XUtility;

	/// <summary>
	/// Prostredek k praci s GraphicStream
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
	public sealed class GraphicsStreamUtility
	{
		/// <summary>
		/// Pocet bajtu pro ulozeni typu double
		/// </summary>
		public static int DoubleSize = Marshal.SizeOf(typeof(double));
		
		/// <summary>
		/// Pocet bajtu pro ulozeni typu float
		/// </summary>
		public static int SingleSize = Marshal.SizeOf(typeof(float));
		
		/// <summary>
		/// Pocet bajtu pro ulozeni typu char
		/// </summary>
		public static int CharSize = Marshal.SizeOf(typeof(char));
		
		/// <summary>
		/// Pocet bajtu pro ulozeni typu Vector3
		/// </summary>
		public static int Vector3Size = Marshal.SizeOf(typeof(Vector3));
		
		/// <summary>
		/// Pocet bajtu pro ulozeni typu Vector2
		/// </summary>
		public static int Vector2Size = Marshal.SizeOf(typeof(Vector2));
		
		/// <summary>
		/// Pocet bajtu pro ulozeni typu PositionNormalTextured
		/// </summary>
		public static int PositionNormalTexturedSize = Marshal.SizeOf(typeof(PositionNormalTextured));
		
		/// <summary>
		/// Pocet bajtu pro ulozeni typu PositionNormal 
		/// </summary>
		public static int PositionNormalSize = Marshal.SizeOf(typeof(PositionNormal));
		
		/// <summary>
		/// Sizes of the vertex formats written only through the internal pointer overloads below;
		/// each pointer write copies exactly this many bytes.
		/// </summary>
		internal static int PositionNormalColoredTexturedSize = Marshal.SizeOf(typeof(PositionNormalColoredTextured));
		internal static int PositionNormal2TexturedSize = Marshal.SizeOf(typeof(PositionNormal2Textured));

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, char value) {
			// CharSize comes from Marshal.SizeOf, so this copies the marshaled size of char from
			// the address of the local copy, not a fixed two bytes.
			WriteInternal(s,CharSize,&value);
		}

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, byte value) {
			// Fixed sizes here match the CLR sizes of the primitive types; a wrong count would
			// copy neighbouring stack bytes or write a truncated value.
			WriteInternal(s, 1, &value);
		} 

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, short value) {
			WriteInternal(s, 2, &value);
		} 

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, int value) {
			WriteInternal(s, 4, &value);
		} 

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, long value) {
			WriteInternal(s, 8, &value);
		} 

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, ushort value) {
			WriteInternal(s, 2, &value);
		} 

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, uint value) {
			WriteInternal(s, 4, &value);
		} 

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, ulong value) {
			WriteInternal(s, 8, &value);
		} 

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, double value){
			WriteInternal(s,DoubleSize,&value);
		}

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s,float value){
			WriteInternal(s,SingleSize,&value);
		}

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s,Vector3 value){
			WriteInternal(s,Vector3Size,&value);
		}

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s,Vector2 value){
			WriteInternal(s,Vector2Size,&value);
		}

		/// <summary>
		/// Zapise vsechny prvky <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, float[] value){
			// Elements are written one at a time through a local copy, so the managed array never
			// needs pinning; each call advances Position and checks bounds separately. A null
			// array throws NullReferenceException before anything is written.
			for (int i=0;i<value.Length;i++){
				float n = value[i];
				WriteInternal(s,SingleSize,&n);
			}
		}
		
		/// <summary>
		/// Zapise vsechny prvky <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, int[] value){
			// Four bytes per element; an array of 3 ints advances the stream by 12 bytes.
			for (int i=0;i<value.Length;i++){
				int n = value[i];
				WriteInternal(s,4,&n);
			}
		}

		/// <summary>
		/// Zapise vsechny prvky <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s, short[] value){
			// Two bytes per element; an array of 5 shorts advances the stream by 10 bytes.
			for (int i=0;i<value.Length;i++){
				short n = value[i];
				WriteInternal(s,2,&n);
			}
		}

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		internal unsafe static void Write(GraphicsStream s,PositionNormal2Textured* value){
			// The caller owns the pointer and must make it point to a whole vertex of this format;
			// only PositionNormal2TexturedSize bytes are read from it.
			WriteInternal(s,PositionNormal2TexturedSize,value);
		}

		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		internal unsafe static void Write(GraphicsStream s,PositionNormalColoredTextured* value){
			WriteInternal(s,PositionNormalColoredTexturedSize,value);
		}
		
		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s,PositionNormalTextured* value){
			WriteInternal(s,PositionNormalTexturedSize,value);
		}
		
		/// <summary>
		/// Zapise <paramref name="value"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="value"></param>
		[CLSCompliant(false)]
		public static unsafe void Write(GraphicsStream s,PositionNormal* value){
			WriteInternal(s,PositionNormalSize,value);
		}

		/// <summary>
		/// Zapise blok pameti na adrese <paramref name="ptr"/> do streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="size"></param>
		/// <param name="ptr"></param>
		[CLSCompliant(false)]
		public static unsafe void WriteInternal(GraphicsStream s,int size,void *ptr) {
			// Every typed Write funnels through here, so these checks are the only guard before
			// raw memory is copied into the locked buffer.
			if (s == null) {
				throw new ArgumentNullException(nameof(s));
			}
			if (!s.CanWrite) {
				throw new NotSupportedException();
			}
			// A stream with no mapped data or zero length has nowhere to copy to, so it is
			// rejected before the pointer arithmetic below.
			if ((IntPtr)s.InternalDataPointer==IntPtr.Zero || s.Length==0L) {
				throw new InvalidOperationException();
			}
			// Bounds check: with Length 32 and Position 24, an 8-byte write fits (24+8=32) but a
			// 12-byte one throws and leaves Position unchanged.
			if ((s.Position+size)>s.Length) {
				throw new InvalidOperationException();
			}
			// The target is the buffer's base address plus the current Position, so sequential
			// calls lay values out back to back with no padding between them.
			XMemory.Copy(new IntPtr((byte *)s.InternalDataPointer+s.Position),new IntPtr(ptr),size);
			// Position moves only after a successful copy, which keeps it in step with the bytes
			// actually written.
			s.Position+=size;
		}

		/// <summary>
		/// Precte blok pameti ze streamu <paramref name="s"/> do adresy <paramref name="destPointer"/>
		/// </summary>
		/// <param name="s"></param>
		/// <param name="destPointer"></param>
		/// <param name="size"></param>
		[CLSCompliant(false)]
		public static unsafe void ReadInternal(GraphicsStream s,void *destPointer,int size) {
			// Mirror of WriteInternal; the same null, capability, empty-buffer and bounds checks
			// guard the copy out of the buffer.
			if (s == null) {
				throw new ArgumentNullException(nameof(s));
			}
			if (!s.CanRead) {
				throw new NotSupportedException();
			}
			if ((IntPtr)s.InternalDataPointer==IntPtr.Zero || s.Length==0L) {
				throw new InvalidOperationException();
			}
			// A read that would run past Length throws without touching the destination or moving
			// Position.
			if ((s.Position+size)>s.Length) {
				throw new InvalidOperationException();
			}
			// Source and destination are swapped relative to WriteInternal: the copy goes from
			// buffer base plus Position into destPointer.
			XMemory.Copy(new IntPtr(destPointer),new IntPtr((byte *)s.InternalDataPointer+s.Position),size);
			s.Position+=size;
		}

		/// <summary>
		/// Precte Vector3 ze streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static unsafe Vector3 ReadVector3(GraphicsStream s) {
			// The local is filled entirely by ReadInternal; if it throws, the value is never
			// returned.
			Vector3 r;
			ReadInternal(s,&r,Vector3Size);
			return r;
		}
		
		/// <summary>
		/// Precte Vector2 ze streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static unsafe Vector2 ReadVector2(GraphicsStream s) {
			Vector2 r;
			ReadInternal(s,&r,Vector2Size);
			return r;
		}
		
		/// <summary>
		/// Precte Int16 ze streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static unsafe short ReadInt16(GraphicsStream s) {
			short r;
			ReadInternal(s,&r,2);
			return r;
		}

		/// <summary>
		/// Precte UInt16 ze streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[CLSCompliant(false)]
		public static unsafe ushort ReadUInt16(GraphicsStream s) {
			ushort r;
			ReadInternal(s,&r,2);
			return r;
		}
		
		/// <summary>
		/// Precte Single ze streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static unsafe float ReadSingle(GraphicsStream s) {
			float r;
			ReadInternal(s,&r,SingleSize);
			return r;
		}

		/// <summary>
		/// Precte Int32 ze streamu <paramref name="s"/>
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static unsafe int ReadInt32(GraphicsStream s) {
			int r;
			ReadInternal(s,&r,4);
			return r;
		}
	}


}
