/*
 * Presents a range of an IText as a TextReader, joining lines with a newline string that defaults
 * to the text's own line delimiter. The range runs from startCoords up to, but not including,
 * endCoords. startCoords doubles as the read position, and newLinePatternIndex tracks how much of
 * a pending line break has been returned; the pattern length means no break is pending. A break is
 * queued only when the position moves onto a line that exists, so nothing follows the last line.
 * Each call takes the text's reader lock on its own, so the text may change between calls.
 */
using System;
using System.IO;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument {
	public class DocumentTextReader : TextReader {

		private IText        text;
		private readonly string   newLinePattern;
		private readonly TextCoordinates endCoords;

		private TextCoordinates startCoords;
		private int                 newLinePatternIndex;

		private static string GetNewLinePattern(IText text) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			return text.LineDelimiterFinder.NewLine;
		}

		public DocumentTextReader(IText text)
		: this(text, GetNewLinePattern(text)) {
		}

		public DocumentTextReader(IText text, string newLinePattern)
		: this(text, newLinePattern, TextCoordinates.Zero, TextCoordinates.MaxValue) {
		}

		public DocumentTextReader(IText text, TextCoordinates startCoords, TextCoordinates endCoords)
		: this(text, GetNewLinePattern(text), startCoords, endCoords) {
		}

		/// <summary>
		/// Rejects starts below zero and ends before the start; an empty range is allowed and reads
		/// as already exhausted.
		/// </summary>
		public DocumentTextReader(IText text, string newLinePattern, TextCoordinates startCoords, TextCoordinates endCoords) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			if (newLinePattern == null) {
				throw new ArgumentNullException("newLinePattern");
			}
			if (startCoords < TextCoordinates.Zero) {
				throw new ArgumentOutOfRangeException("startCoords");
			}
			if (endCoords < startCoords) {
				throw new ArgumentException("Invalid text region.", "endCoords");
			}
			this.text            = text;
			this.newLinePattern  = newLinePattern;
			this.startCoords     = startCoords;
			this.endCoords       = endCoords;
			// No line break is pending at the start.
			this.newLinePatternIndex = this.newLinePattern.Length;
		}

		protected override void Dispose(bool disposing) {
			// Clearing the text is what makes every later read throw ObjectDisposedException.
			text = null;
			base.Dispose(disposing);
		}

		public override int Peek() {
			return PeekChar(false);
		}

		public override int Read() {
			return PeekChar(true);
		}

		public override string ReadLine() {
			if (text == null) {
				throw new ObjectDisposedException(this.GetType().Name);
			}
			if (startCoords >= endCoords) {
				return null;
			}
			// A pending break means the position is still logically at the end of the previous
			// line, so that line's empty remainder is returned and the break dropped.
			if (newLinePatternIndex < this.newLinePattern.Length) {
				this.newLinePatternIndex = this.newLinePattern.Length;
				return string.Empty;
			}
			using (text.SyncLock.AcquireReader()) {
				var lines = text.Lines;
				// Running past the last line snaps the position to the end, so later calls return
				// null without touching the text.
				if (startCoords.Line >= lines.Count) {
					startCoords = endCoords;
					return null;
				}
				var line = lines[startCoords.Line];
				string str;
				// On a line before the end line, the rest of the line is returned and the position
				// moves to the start of the next line; the break is consumed with the line, not
				// queued.
				if (startCoords.Line < endCoords.Line) {
					str = line.Substring(startCoords.Character);
					startCoords = new TextCoordinates(startCoords.Line + 1, 0);
				} else {
					// On the end line, only the characters before the end character are returned;
					// for example, start (2,3) with end (2,7) gives four characters.
					str = line.Substring(startCoords.Character, endCoords.Character - startCoords.Character);
					startCoords = endCoords;
				}
				return str;
			}
		}

		/// <summary>
		/// Copies at most count characters, returns how many were copied, and returns 0 once the
		/// range is exhausted. With lines "ab" and "cd", pattern "\n" and count 3: the first pass
		/// copies "ab", moves to (1,0) and queues the break; the second pass copies "\n" and stops
		/// with count 0. The call returns 3 and leaves "cd" for the next call.
		/// </summary>
		public override int Read(char[] buffer, int index, int count) {
			if (text == null) {
				throw new ObjectDisposedException(this.GetType().Name);
			}
			if (buffer == null) {
				throw new ArgumentNullException("buffer");
			}
			int srcLen = buffer.Length;
			if (index < 0 && index > srcLen) {
				throw new ArgumentOutOfRangeException("index");
			}
			if (count < 0 && index + count > buffer.Length) {
				throw new ArgumentOutOfRangeException("count");
			}
			int initialCount = count;
			using (text.SyncLock.AcquireReader()) {
				var lines = text.Lines;
				while (count > 0 && startCoords < endCoords) {
					// A partly returned line break is finished first, possibly across several
					// calls when count is smaller than the pattern.
					int remaining = this.newLinePattern.Length - this.newLinePatternIndex;
					if (remaining > 0) {
						if (remaining > count) {
							remaining = count;
						}
						this.newLinePattern.CopyTo(this.newLinePatternIndex, buffer, index, remaining);
						index += remaining;
						this.newLinePatternIndex += remaining;
						count -= remaining;
						if (count <= 0) {
							break;
						}
					}
					if (startCoords.Line >= lines.Count) {
						startCoords = endCoords;
						break;
					}
					var line = lines[startCoords.Line];
					remaining = startCoords.Line < endCoords.Line ? line.Length - startCoords.Character : endCoords.Character - startCoords.Character;
					// When the buffer runs out inside a line, the character position advances and
					// the rest of the line waits for the next call.
					if (remaining > count) {
						line.CopyTo(buffer, index, startCoords.Character, count);
						startCoords.Character += count;
						count = 0;
						break;
					}
					line.CopyTo(buffer, index, startCoords.Character, remaining);
					index += remaining;
					count -= remaining;
					startCoords = new TextCoordinates(startCoords.Line + 1, 0);
					// No break is queued after the last line.
					if (startCoords.Line < lines.Count) {
						this.newLinePatternIndex = 0;
					}
				}
			}
			return initialCount - count;
		}

		/// <summary>
		/// Shared by Peek and Read. With consume false the returned character is not used up,
		/// though the position may still step past an exhausted line; later calls then return the
		/// same characters.
		/// </summary>
		int PeekChar(bool consume) {
			if (text == null) {
				throw new ObjectDisposedException(this.GetType().Name);
			}
			while (true) {
				if (startCoords >= endCoords) {
					return -1;
				}
				if (this.newLinePatternIndex < this.newLinePattern.Length) {
					int c = this.newLinePattern[this.newLinePatternIndex];
					if (consume) {
						++this.newLinePatternIndex;
					}
					return c;
				}
				using (text.SyncLock.AcquireReader()) {
					var lines = text.Lines;
					if (startCoords.Line >= lines.Count) {
						startCoords = endCoords;
						return -1;
					}
					var line = lines[startCoords.Line];
					if (startCoords.Character < line.Length) {
						int c = line[startCoords.Character];
						if (consume) {
							++startCoords.Character;
						}
						return c;
					}
					// At the end of a line, the reader moves to the next line and, if there is
					// one, queues the break, then loops to return its first character.
					startCoords = new TextCoordinates(startCoords.Line + 1, 0);
					if (startCoords.Line < lines.Count) {
						this.newLinePatternIndex = 0;
					}
				}
			}
		}
	}
}
