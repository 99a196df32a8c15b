/*
 * Hides a byte payload inside a PNG file as an extra chunk of type GlyphChunk, optionally followed
 * by a UTF-8 description chunk, and reads it back. The write path saves the image first or opens
 * an existing PNG. It then writes the new chunks where the end chunk stood and writes the end
 * chunk again after them. The read paths report failures as non-fatal errors and return null
 * instead of throwing.
 */
using System;
using System.IO;
using System.Drawing;
using MELMEREN.XImaging;
using MELMEREN.XUtility;


namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
	public sealed class PngFileGenerator {

		public const uint GlyphChunk = 1936147046u;

		// tEXt
		private const uint DescriptionChunk = 1950701684u;
		// IEND
		private const uint EndChunk = 1229278788u;

		private PngFileGenerator() {
		}
		

		public static byte[] ReadChunk(string destFile) {
			if (destFile==null) throw new ArgumentNullException("destFile");
			if (!File.Exists(destFile)) throw new FileNotFoundException(destFile);

			try {
				// FileMode.Open without an access argument opens for read and write, so a
				// read-only file fails here and the method returns null.
				using (FileStream stream = new FileStream(destFile, FileMode.Open)) {
					return ReadChunk(stream);	
				}
			}
			catch (Exception ex) {
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
			return null;			
		}

		public static byte[] ReadChunk(Stream stream, out string description) {
			if (stream==null) throw new ArgumentNullException("stream");
			description = null;

			try {
				XPngFile pngFile = new XPngFile(stream);
				XPngFileChunk iconChunk;
				pngFile.FindChunk(GlyphChunk, out iconChunk);
				XPngFileChunk descripChunk;
				pngFile.FindChunk(DescriptionChunk, out descripChunk);
				// A separate try means a bad description only clears description, while the
				// payload is still returned.
				try {
					if (descripChunk.Data!=null)
						description = System.Text.Encoding.UTF8.GetString(descripChunk.Data);
				}
				catch (Exception ex) {
					ErrorReportingLogger.ReportNonfatalException(ex);
					description = null;
				}
				return iconChunk.Data;
			}
			catch (Exception ex) {
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
			return null;			
		}


		public static byte[] ReadChunk(Stream stream) {
			if (stream==null) throw new ArgumentNullException("stream");

			try {
				XPngFile pngFile = new XPngFile(stream);
				XPngFileChunk iconChunk;
				pngFile.FindChunk(GlyphChunk, out iconChunk);
				return iconChunk.Data;
			}
			catch (Exception ex) {
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
			return null;			
		}		

		public static void WriteChunk(string destFile, Image bitmap, byte[] chunkData) {
			WriteChunk(destFile, bitmap, chunkData, null);
		}

		public static void WriteChunk(string destFile, Image bitmap, byte[] chunkData, 
			string description) {

			if (destFile==null) throw new ArgumentNullException("destFile");
			if (bitmap==null) throw new ArgumentNullException("bitmap");
			if (chunkData==null) throw new ArgumentNullException("chunkData");

			// The image is written first so that the chunk step below has a file to patch.
			bitmap.Save(destFile);
			WriteChunk(destFile, chunkData, description);
		}

		public static void WriteChunk(string destFile, byte[] chunkData) {
			WriteChunk(destFile, chunkData, null);
		}

		public static void WriteChunk(string destFile, byte[] chunkData, string description) {
			if (destFile==null) throw new ArgumentNullException("destFile");
			if (chunkData==null) throw new ArgumentNullException("chunkData");

			using (FileStream stream = new FileStream(destFile, FileMode.Open)) {
				XPngFile pngFile = new XPngFile(stream);
				XPngFileChunk iendChunk;
				pngFile.FindChunk(EndChunk, out iendChunk);
				// Seeking to the end chunk's offset makes the new chunks overwrite it. The end
				// chunk is kept in iendChunk so it can be written again last.
				pngFile.Seek(iendChunk.FileOffset);
				XPngFileChunk chunk = new XPngFileChunk();
				chunk.Data = chunkData;
				chunk.Length = (uint) chunkData.Length;
				chunk.Type = GlyphChunk;
				pngFile.WriteChunk(ref chunk);

				// add a description if required
				if (description!=null && description.Length>0) {
					chunk = new XPngFileChunk();
					chunk.Data = System.Text.Encoding.UTF8.GetBytes(description);
					chunk.Length = (uint) chunk.Data.Length;
					chunk.Type = DescriptionChunk;
					pngFile.WriteChunk(ref chunk);
				}

				// The end chunk is written again after the new chunks. Truncate then drops any
				// bytes left over past it.
				pngFile.WriteChunk(ref iendChunk);
				pngFile.Truncate();
				pngFile.Close();
			}
		}
	}
}
