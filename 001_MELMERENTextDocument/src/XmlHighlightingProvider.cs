using System;
using System.Drawing;

using MELMEREN;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// A highlighting provider for XML text.
	/// </summary>
	/// <remarks>
	/// This class is thread-safe, according to the rules defined for the
	/// <see cref="IHighlightingProvider"/>.
	/// </remarks>

	public class XmlHighlightingProvider : IHighlightingProvider, ISynchronized
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlHighlightingProvider"/> class.
		/// </summary>

		public XmlHighlightingProvider()
		{
		}

		/// <summary>
		/// An <see cref="IHighlightingOpenSpanValue"/> object that can be used
		/// as the <em>enterOpenSpan</em> parameter to <see cref="Acquire"/>
		/// for the first line in a document.
		/// </summary>
		///
		/// <value>
		/// An <see cref="IHighlightingOpenSpanValue"/> object to use for the
		/// first line in a document.
		/// </value>

		public IHighlightingOpenSpanValue StartingOpenSpan
		{
			get
			{
				return OpenSpanValue.None;
			}
		}

		/// <summary>
		/// The span type for the XML highlighting provider.
		/// </summary>

		public sealed class OpenSpanValue : DefaultOpenSpanValue
		{
			private OpenSpanValue(string name) : base(name)
			{
			}

			/// <summary>
			/// Spans are compared by reference in Get, so these instances must stay the only
			/// OpenSpanValue objects. The private constructor keeps it that way.
			/// </summary>
			public static readonly OpenSpanValue None = new OpenSpanValue("(text)");
			public static readonly OpenSpanValue Tag = new OpenSpanValue("<");
			public static readonly OpenSpanValue TagName = new OpenSpanValue("<tag");
			public static readonly OpenSpanValue TagNameAttr = new OpenSpanValue("<tag attr");
			public static readonly OpenSpanValue TagNameAttrAsgn = new OpenSpanValue("<tag attr=");
			public static readonly OpenSpanValue TagNameAttrAsgnStr = new OpenSpanValue("<tag attr=\"");
			public static readonly OpenSpanValue TagNameAttrAsgnStr2 = new OpenSpanValue("<tag attr='");
			public static readonly OpenSpanValue TagEnd = new OpenSpanValue("</");
			public static readonly OpenSpanValue TagEndName = new OpenSpanValue("</tag");
			public static readonly OpenSpanValue CData = new OpenSpanValue("<![CDATA[");
			public static readonly OpenSpanValue Comment = new OpenSpanValue("<!--");
			public static readonly OpenSpanValue TagBracketed = new OpenSpanValue("<[");
		}

		/// <summary>
		/// The lock for this object.
		/// </summary>

		private readonly IReaderWriterLock syncLock = new ReaderWriterLock();

		/// <summary>
		/// The object used for the lock.
		/// </summary>

		public IReaderWriterLock SyncLock
		{
			get
			{
				return syncLock;
			}
		}

		/// <summary>
		/// Associates this object with a line and returns all of the text-word
		/// entries for the line.
		/// </summary>
		/// 
		/// <param name="line">
		/// The line to acquire.
		/// </param>
		/// 
		/// <param name="startIndex">
		/// The starting index within the line to acquire.
		/// </param>
		/// 
		/// <param name="length">
		/// The length, starting at <em>startIndex</em>, to acquire.
		/// </param>
		/// 
		/// <param name="enterOpenSpan">
		/// The open-span value that is in effect as of the point where
		/// acquisition starts.
		/// </param>
		/// 
		/// <remarks>
		/// This method acquires a given line, obtaining its text-word entries,
		/// and associating this object with that line. Once this method is
		/// called for a given line, the object also captures a "snapshot" of
		/// the characters within the line. The snapshot stays constant and
		/// unaffected by changes made to the line. The underlying line string
		/// can be mutated as desired. Once this method is called, <see
		/// cref="Release"/> must later be called for the same line to release
		/// it.
		/// </remarks>

		public void Acquire(ITextLine line, int startIndex, int length, IHighlightingOpenSpanValue enterOpenSpan)
		{
			if (line == null)
			{
				throw new ArgumentNullException("line");
			}

			// A null span and a span from another provider are both rejected, because Get only
			// recognises this class's own span instances.
			if (!(enterOpenSpan is OpenSpanValue))
			{
				throw (enterOpenSpan != null ?
					new ArgumentException("Invalid span object.", "enterOpenSpan") :
					new ArgumentNullException("enterOpenSpan"));
			}

			int lineLength = line.Length;

			if (startIndex < 0 || startIndex > lineLength)
			{
				throw new ArgumentOutOfRangeException("startIndex");
			}

			if (length < 0 || startIndex + length > lineLength)
			{
				throw new ArgumentOutOfRangeException("length");
			}

			// The range checks run before the lock is taken, because they depend only on the
			// arguments. Only one line may be acquired at a time, and acquiring a second line
			// without releasing the first throws.
			using (SyncLock.AcquireWriter())
			{
				if (acquiredLine != null)
				{
					throw new InvalidOperationException();
				}

				acquiredLine = line;
				// The contents are captured once. Every later scan reads this string, not the live
				// line, so edits made after Acquire do not change the words returned.
				acquiredLineContents = line.Contents;

				offset = startIndex;
				// upToOffset is exclusive. With startIndex 3 and length 5, words cover indexes 3
				// through 7.
				upToOffset = offset + length;

				this.enterOpenSpan = enterOpenSpan;
			}
		}

		/// <summary>
		/// Releases an association with a line and associated allocated
		/// resources.
		/// </summary>
		/// 
		/// <param name="line">
		/// The line to release.
		/// </param>
		/// 
		/// <remarks>
		/// This method releases all allocated resources. Once this object no
		/// longer needs a line (the line is no longer on the screen or in other
		/// caches) this method must be called.
		/// </remarks>

		public void Release(ITextLine line)
		{
			if (line == null)
			{
				throw new ArgumentNullException("line");
			}

			using (SyncLock.AcquireWriter())
			{
				// This is a reference comparison, so only the very same line object that was
				// acquired may be released, even if another line object is equal to it.
				if (acquiredLine != line)
				{
					throw new InvalidOperationException();
				}

				acquiredLine = null;
				acquiredLineContents = null;
			}
		}

		/// <summary>
		/// The acquired line.
		/// </summary>

		private ITextLine acquiredLine;

		/// <summary>
		/// The contents of the acquired line.
		/// </summary>

		private string acquiredLineContents;

		/// <summary>
		/// The offset, within the line, of the next entry.
		/// </summary>

		private int offset;

		/// <summary>
		/// The last offset within the line that was requested for acquire.
		/// </summary>

		private int upToOffset;

		/// <summary>
		/// Retrieves the current open-span value.
		/// </summary>
		/// 
		/// <value>
		/// An open-span value, in effect as of the next call to <see
		/// cref="Get"/> for a line that has been acquired, from line zero up
		/// through the indicated index.
		/// </value>
		/// 
		/// <remarks>
		/// A call to this property before any lines are acquired, or after most
		/// recently associated line is released, causes an exception to be
		/// thrown.
		/// </remarks>

		public IHighlightingOpenSpanValue OpenSpan
		{
			get
			{
				IHighlightingOpenSpanValue value;

				using (SyncLock.AcquireReader())
				{
					if (acquiredLine == null)
					{
						throw new InvalidOperationException();
					}

					value = enterOpenSpan;
				}

				return value;
			}
		}

		/// <summary>
		/// The current open-span value.
		/// </summary>

		private IHighlightingOpenSpanValue enterOpenSpan;

		/// <summary>
		/// Retrieves the next word in acquired line.
		/// </summary>
		/// 
		/// <param name="wordOffset">
		/// A variable which receives the offset of the next word.
		/// </param>
		/// 
		/// <param name="wordLength">
		/// A variable which receives the length of the next word.
		/// </param>
		/// 
		/// <param name="wordConfiguration">
		/// A variable which receives the color configuration of the next word.
		/// </param>
		/// 
		/// <param name="wordTextRenderer">
		/// A variable which receives a text renderer for the next word, or null
		/// if none is indicated.
		/// </param>
		/// 
		/// <returns>
		/// True if there was another word to retrieve, false otherwise.
		/// </returns>
		/// 
		/// <remarks>
		/// <para>
		/// This method should be called repeatedly until it returns false to
		/// retrieve all words in a given line. Once false is returned for a
		/// line, no more calls to this method for that line are allowed until
		/// <see cref="Release"/> is called on the line and <see cref="Acquire"/>
		/// is later called on the line again.
		/// </para>
		/// 
		/// <para>
		/// The <em>wordOffset</em> and <em>wordLength</em> parameters are used
		/// to mark the actual word, within the line, for which there is
		/// configuration information. You should not modify the acquired line
		/// in any way and expect the results of this method to reflect the
		/// causes of those changes. If you wish to change the the acquired
		/// line, you should release the snapshot without changing the line,
		/// changing the line as desired, and then re-acquire the line.
		/// </para>
		/// </remarks>

		public bool Get(out int wordOffset, out int wordLength, out TextColorConfiguration wordConfiguration, out MELMEREN.TextDocument.Editor.IDocumentTextRenderer wordTextRenderer)
		{
			// A writer lock is needed even though Get only looks like a read, because each call
			// advances offset and enterOpenSpan.
			using (SyncLock.AcquireWriter())
			{
				if (acquiredLine == null)
				{
					throw new InvalidOperationException();
				}

				wordTextRenderer = null;
				wordOffset = offset;

				// Once the range is exhausted, Get returns false and sets a zero-length word at
				// upToOffset. A zero-length acquire returns false on the first call.
				if (offset >= upToOffset)
				{
					wordLength = 0;
					wordConfiguration = ConfigurationText;

					return false;
				}

				IHighlightingOpenSpanValue currentSpan = enterOpenSpan;

				int subOffset = offset;

				// In plain text, a '<' always opens a tag mark. For example, "<!--" gives a
				// 4-character comment mark, and "</" gives a 2-character tag-end mark.
				if (currentSpan == OpenSpanValue.None)
				{
					if (acquiredLineContents[subOffset] == '<')
					{
						subOffset++;

						// A '<' that is the last character in range reads as ' ', so it falls to
						// the default case and becomes a one-character tag mark.
						switch (subOffset < upToOffset ? acquiredLineContents[subOffset] : ' ')
						{
							case '/':
							{
								subOffset++;

								wordConfiguration = ConfigurationTagMark;
								currentSpan = OpenSpanValue.TagEnd;
								break;
							}
							case '!':
							{
								int doffset = subOffset + 1;

								// ContainsAt checks against the whole line, not upToOffset, so a
								// mark that crosses the end of the requested range is still
								// matched and can end past upToOffset.
								if (ContainsAt(acquiredLineContents, doffset, "[CDATA["))
								{
									subOffset = doffset + "[CDATA[".Length;
									wordConfiguration = ConfigurationCDataMark;
									currentSpan = OpenSpanValue.CData;

									break;
								}

								if (ContainsAt(acquiredLineContents, doffset, "--"))
								{
									subOffset = doffset + "--".Length;
									wordConfiguration = ConfigurationCommentMark;
									currentSpan = OpenSpanValue.Comment;

									break;
								}

								if (ContainsAt(acquiredLineContents, doffset, "DOCTYPE"))
								{
									subOffset = doffset + "DOCTYPE".Length;
									wordConfiguration = ConfigurationDoctypeMark;
									currentSpan = OpenSpanValue.TagName;

									break;
								}

								// An unknown "<!" construct is treated as an ordinary tag start.
								// Only the '<' is consumed, so the '!' is scanned in the Tag
								// state.
								goto default;
							}
							case '?':
							{
								subOffset++;

								wordConfiguration = ConfigurationPIMark;
								currentSpan = OpenSpanValue.Tag;
								break;
							}
							default:
							{
								wordConfiguration = ConfigurationTagMark;
								currentSpan = OpenSpanValue.Tag;
								break;
							}
						}
					}
					else if (Scan_Entity(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTextEntity;
					}
					else
					{
						// The loop body runs before the test, so every branch of this kind
						// consumes at least one character. This guarantees progress even when the
						// current character matches none of the scanners.
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '<' && !Test_Entity(subOffset));

						wordConfiguration = ConfigurationText;
					}
				}
				else if (currentSpan == OpenSpanValue.Tag)
				{
					// In every tag state, '>' is checked first and closes the tag. This happens
					// even inside quoted strings and CDATA, so a '>' in an attribute value ends
					// the tag.
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Whitespaces(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationWS;
					}
					else if (Scan_Name(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagName;
						currentSpan = OpenSpanValue.TagName;
					}
					else if (Scan_BracketedStart(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationBracketedMark;
						currentSpan = OpenSpanValue.TagBracketed;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "/>"))
					{
						subOffset += "/>".Length;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "?>"))
					{
						subOffset += "?>".Length;

						wordConfiguration = ConfigurationPIMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Whitespaces(subOffset) && !Test_Name(subOffset) && !Test_BracketedStart(subOffset) && !ContainsAt(acquiredLineContents, subOffset, "/>") && !ContainsAt(acquiredLineContents, subOffset, "?>"));

						wordConfiguration = ConfigurationTagChars;
						// Stray characters after '<' still move to TagName, so the attributes that
						// follow are coloured as attributes.
						currentSpan = OpenSpanValue.TagName;
					}
				}
				else if (currentSpan == OpenSpanValue.TagName)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Whitespaces(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationWS;
					}
					else if (Scan_Name(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagAttr;
						currentSpan = OpenSpanValue.TagNameAttr;
					}
					else if (Scan_StringStart(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagNameAttrAsgnStr;
					}
					else if (Scan_String2Start(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagNameAttrAsgnStr2;
					}
					else if (Scan_BracketedStart(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationBracketedMark;
						currentSpan = OpenSpanValue.TagBracketed;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "/>"))
					{
						subOffset += "/>".Length;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "?>"))
					{
						subOffset += "?>".Length;

						wordConfiguration = ConfigurationPIMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Whitespaces(subOffset) && !Test_Name(subOffset) && !Test_StringStart(subOffset) && !Test_String2Start(subOffset) && !Test_BracketedStart(subOffset) && !ContainsAt(acquiredLineContents, subOffset, "/>") && !ContainsAt(acquiredLineContents, subOffset, "?>"));

						wordConfiguration = ConfigurationTagChars;
					}
				}
				else if (currentSpan == OpenSpanValue.TagNameAttr)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Whitespaces(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationWS;
					}
					else if (Scan_TagAssign(subOffset, ref subOffset))
					{
						// '=' is tested before Scan_Name because IsNameChar excludes '='. The
						// order only matters if the set of name characters changes.
						wordConfiguration = ConfigurationTagAssign;
						currentSpan = OpenSpanValue.TagNameAttrAsgn;
					}
					else if (Scan_Name(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagAttr;
					}
					else if (Scan_StringStart(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagNameAttrAsgnStr;
					}
					else if (Scan_String2Start(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagNameAttrAsgnStr2;
					}
					else if (Scan_BracketedStart(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationBracketedMark;
						currentSpan = OpenSpanValue.TagBracketed;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "/>"))
					{
						subOffset += "/>".Length;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "?>"))
					{
						subOffset += "?>".Length;

						wordConfiguration = ConfigurationPIMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Whitespaces(subOffset) && !Test_TagAssign(subOffset) && !Test_Name(subOffset) && !Test_StringStart(subOffset) && !Test_String2Start(subOffset) && !Test_BracketedStart(subOffset) && !ContainsAt(acquiredLineContents, subOffset, "/>") && !ContainsAt(acquiredLineContents, subOffset, "?>"));

						wordConfiguration = ConfigurationTagChars;
						currentSpan = OpenSpanValue.TagName;
					}
				}
				else if (currentSpan == OpenSpanValue.TagNameAttrAsgn)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Whitespaces(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationWS;
					}
					else if (Scan_Entity(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagValueEntity;
					}
					else if (Scan_StringStart(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagNameAttrAsgnStr;
					}
					else if (Scan_String2Start(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagNameAttrAsgnStr2;
					}
					else if (Scan_BracketedStart(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationBracketedMark;
						currentSpan = OpenSpanValue.TagBracketed;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "/>"))
					{
						subOffset += "/>".Length;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "?>"))
					{
						subOffset += "?>".Length;

						wordConfiguration = ConfigurationPIMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Whitespaces(subOffset) && !Test_Entity(subOffset) && !Test_StringStart(subOffset) && !Test_String2Start(subOffset) && !Test_BracketedStart(subOffset) && !ContainsAt(acquiredLineContents, subOffset, "/>") && !ContainsAt(acquiredLineContents, subOffset, "?>"));

						wordConfiguration = ConfigurationTagValue;

						// An unquoted value ends here unless it stopped at an entity. In that case
						// the span stays TagNameAttrAsgn, so the value can continue after the
						// entity.
						if (subOffset >= upToOffset || !Test_Entity(subOffset))
						{
							currentSpan = OpenSpanValue.TagName;
						}
					}
				}
				else if (currentSpan == OpenSpanValue.TagNameAttrAsgnStr)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Entity(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringEntity;
					}
					else if (Scan_StringEnd(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagName;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "/>"))
					{
						subOffset += "/>".Length;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "?>"))
					{
						subOffset += "?>".Length;

						wordConfiguration = ConfigurationPIMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Entity(subOffset) && !Test_StringEnd(subOffset) && !ContainsAt(acquiredLineContents, subOffset, "/>") && !ContainsAt(acquiredLineContents, subOffset, "?>"));

						wordConfiguration = ConfigurationTagString;
					}
				}
				else if (currentSpan == OpenSpanValue.TagNameAttrAsgnStr2)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Entity(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringEntity;
					}
					else if (Scan_String2End(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagStringDelims;
						currentSpan = OpenSpanValue.TagName;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "/>"))
					{
						subOffset += "/>".Length;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "?>"))
					{
						subOffset += "?>".Length;

						wordConfiguration = ConfigurationPIMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Entity(subOffset) && !Test_String2End(subOffset) && !ContainsAt(acquiredLineContents, subOffset, "/>") && !ContainsAt(acquiredLineContents, subOffset, "?>"));

						wordConfiguration = ConfigurationTagString;
					}
				}
				else if (currentSpan == OpenSpanValue.TagEnd)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Whitespaces(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationWS;
					}
					else if (Scan_Name(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationTagName;
						currentSpan = OpenSpanValue.TagEndName;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Whitespaces(subOffset) && !Test_Name(subOffset));

						wordConfiguration = ConfigurationTagChars;
					}
				}
				else if (currentSpan == OpenSpanValue.TagEndName)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (Scan_Whitespaces(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationWS;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !Test_Whitespaces(subOffset));

						wordConfiguration = ConfigurationTagChars;
					}
				}
				else if (currentSpan == OpenSpanValue.CData)
				{
					if (acquiredLineContents[subOffset] == '>')
					{
						subOffset++;

						wordConfiguration = ConfigurationTagMark;
						currentSpan = OpenSpanValue.None;
					}
					else if (ContainsAt(acquiredLineContents, subOffset, "]]>"))
					{
						subOffset += "]]>".Length;

						wordConfiguration = ConfigurationCDataMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && acquiredLineContents[subOffset] != '>' && !ContainsAt(acquiredLineContents, subOffset, "]]>"));

						wordConfiguration = ConfigurationCData;
					}
				}
				else if (currentSpan == OpenSpanValue.Comment)
				{
					// A comment ends at the first "--", not at "-->". The trailing '>' is then
					// read in plain text, which yields a one-character text word.
					if (ContainsAt(acquiredLineContents, subOffset, "--"))
					{
						subOffset += "--".Length;

						wordConfiguration = ConfigurationCommentMark;
						currentSpan = OpenSpanValue.None;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && !ContainsAt(acquiredLineContents, subOffset, "--"));

						wordConfiguration = ConfigurationComment;
					}
				}
				else if (currentSpan == OpenSpanValue.TagBracketed)
				{
					// Bracketed content runs to the first ']'. Nesting is not tracked, so
					// "[a[b]c]" ends at the first ']'.
					if (Scan_BracketedEnd(subOffset, ref subOffset))
					{
						wordConfiguration = ConfigurationBracketedMark;
						currentSpan = OpenSpanValue.TagName;
					}
					else
					{
						do
						{
							subOffset++;
						}
						while (subOffset < upToOffset && !Test_BracketedEnd(subOffset));

						wordConfiguration = ConfigurationBracketed;
					}
				}
				else
				{
					// This is reached only if enterOpenSpan holds an OpenSpanValue that has no
					// branch above. Acquire already rejects other types.
					throw new InvalidOperationException();
				}

				// wordLength is always at least 1 here, because every branch advances subOffset.
				wordLength = subOffset - wordOffset;
				offset = subOffset;
				enterOpenSpan = currentSpan;

				return true;
			}
		}

		private static readonly TextColorConfiguration ConfigurationText =
			TextColorConfiguration.Default;

		private static readonly TextColorConfiguration ConfigurationWS =
			TextColorConfiguration.Default;

		private static readonly TextColorConfiguration ConfigurationTextEntity =
			new TextColorConfiguration(Color.Red);

		private static readonly TextColorConfiguration ConfigurationTagStringEntity =
			new TextColorConfiguration(Color.DarkBlue);

		private static readonly TextColorConfiguration ConfigurationTagValueEntity =
			new TextColorConfiguration(Color.DarkBlue);

		private static readonly TextColorConfiguration ConfigurationTagMark =
			new TextColorConfiguration(Color.Blue);

		private static readonly TextColorConfiguration ConfigurationTagName =
			new TextColorConfiguration(Color.Brown);

		private static readonly TextColorConfiguration ConfigurationTagAttr =
			new TextColorConfiguration(Color.Red);

		private static readonly TextColorConfiguration ConfigurationTagAssign =
			new TextColorConfiguration(Color.Blue);

		private static readonly TextColorConfiguration ConfigurationTagStringDelims =
			new TextColorConfiguration(Color.DarkCyan);

		private static readonly TextColorConfiguration ConfigurationTagString =
			new TextColorConfiguration(Color.DarkCyan);

		private static readonly TextColorConfiguration ConfigurationTagValue =
			new TextColorConfiguration(Color.Blue);

		private static readonly TextColorConfiguration ConfigurationTagChars =
			new TextColorConfiguration(Color.Magenta);

		private static readonly TextColorConfiguration ConfigurationCDataMark =
			new TextColorConfiguration(Color.DarkMagenta);

		private static readonly TextColorConfiguration ConfigurationCData =
			new TextColorConfiguration(Color.Magenta);

		private static readonly TextColorConfiguration ConfigurationCommentMark =
			new TextColorConfiguration(Color.DarkGreen);

		private static readonly TextColorConfiguration ConfigurationComment =
			new TextColorConfiguration(Color.Green);

		private static readonly TextColorConfiguration ConfigurationPIMark =
			new TextColorConfiguration(Color.Blue);

		private static readonly TextColorConfiguration ConfigurationDoctypeMark =
			new TextColorConfiguration(Color.Blue);

		private static readonly TextColorConfiguration ConfigurationBracketedMark =
			new TextColorConfiguration(Color.DarkMagenta);

		private static readonly TextColorConfiguration ConfigurationBracketed =
			new TextColorConfiguration(Color.Magenta);

		/// <summary>
		/// This returns false when the pattern would run past the end of the string, so callers may
		/// probe near the end of the line without range checks. It is bounded by subject.Length,
		/// not by upToOffset.
		/// </summary>
		private static bool ContainsAt(string subject, int subjectFrom, string pattern)
		{
			if (subjectFrom + pattern.Length <= subject.Length)
			{
				for (int i = 0, n = pattern.Length; i < n; i++)
				{
					if (subject[subjectFrom + i] != pattern[i])
					{
						return false;
					}
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A name is any run of non-whitespace characters except the XML punctuation listed here.
		/// Letters, digits and other symbols such as ':' or '-' all count as name characters.
		/// </summary>
		private static bool IsNameChar(char c)
		{
			switch (c)
			{
				case '!':
				case '"':
				case '%':
				case '&':
				case '\'':
				case '/':
				case '<':
				case '=':
				case '>':
				case '?':
				case '[':
				case ']':
				{
					return false;
				}
			}

			return !char.IsWhiteSpace(c);
		}

		private bool Test_Whitespaces(int offset)
		{
			return offset < upToOffset && char.IsWhiteSpace(acquiredLineContents, offset);
		}

		private bool Scan_Whitespaces(int offset, ref int endOffset)
		{
			if (Test_Whitespaces(offset))
			{
				do
				{
					offset++;
				}
				while (offset < upToOffset && char.IsWhiteSpace(acquiredLineContents, offset));

				endOffset = offset;

				return true;
			}

			return false;
		}

		private bool Test_Name(int offset)
		{
			return offset < upToOffset && IsNameChar(acquiredLineContents[offset]);
		}

		private bool Scan_Name(int offset, ref int endOffset)
		{
			if (Test_Name(offset))
			{
				do
				{
					offset++;
				}
				while (offset < upToOffset && IsNameChar(acquiredLineContents[offset]));

				endOffset = offset;

				return true;
			}

			return false;
		}

		private bool Test_TagAssign(int offset)
		{
			return offset < upToOffset && acquiredLineContents[offset] == '=';
		}

		private bool Scan_TagAssign(int offset, ref int endOffset)
		{
			if (Test_TagAssign(offset))
			{
				endOffset = offset + 1;

				return true;
			}

			return false;
		}

		private bool Test_StringStart(int offset)
		{
			return offset < upToOffset && acquiredLineContents[offset] == '\"';
		}

		private bool Scan_StringStart(int offset, ref int endOffset)
		{
			if (Test_StringStart(offset))
			{
				endOffset = offset + 1;

				return true;
			}

			return false;
		}

		private bool Test_StringEnd(int offset)
		{
			return Test_StringStart(offset);
		}

		private bool Scan_StringEnd(int offset, ref int endOffset)
		{
			return Scan_StringStart(offset, ref endOffset);
		}

		private bool Test_String2Start(int offset)
		{
			return offset < upToOffset && acquiredLineContents[offset] == '\'';
		}

		private bool Scan_String2Start(int offset, ref int endOffset)
		{
			if (Test_String2Start(offset))
			{
				endOffset = offset + 1;

				return true;
			}

			return false;
		}

		private bool Test_String2End(int offset)
		{
			return Test_String2Start(offset);
		}

		private bool Scan_String2End(int offset, ref int endOffset)
		{
			return Scan_String2Start(offset, ref endOffset);
		}

		private bool Test_Entity(int offset)
		{
			return offset < upToOffset && acquiredLineContents[offset] == '&';
		}

		/// <summary>
		/// On success, endOffset is set just past the ';'. On failure, endOffset is left untouched,
		/// because callers pass the same variable as both offset and endOffset. Accepted forms are
		/// "&amp;;", "&amp;#digits;" and "&amp;name;". For example, "&amp;#65;" spans 5 characters.
		/// </summary>
		private bool Scan_Entity(int offset, ref int endOffset)
		{
			if (Test_Entity(offset))
			{
				offset++;

				if (offset < upToOffset)
				{
					switch (acquiredLineContents[offset])
					{
						// "&;" is not accepted: the break leads to return false.
						case ';':
						{
							break;
						}
						case '#':
						{
							offset++;

							if (offset < upToOffset && char.IsDigit(acquiredLineContents, offset))
							{
								do
								{
									offset++;
								}
								while (offset < upToOffset && char.IsDigit(acquiredLineContents, offset));

								if (offset < upToOffset && acquiredLineContents[offset] == ';')
								{
									endOffset = offset + 1;

									return true;
								}
							}

							break;
						}
						default:
						{
							do
							{
								offset++;
							}
							while (offset < upToOffset && acquiredLineContents[offset] != ';' && !char.IsWhiteSpace(acquiredLineContents, offset));

							if (offset < upToOffset && acquiredLineContents[offset] == ';')
							{
								endOffset = offset + 1;

								return true;
							}

							break;
						}
					}
				}
			}

			return false;
		}

		private bool Test_BracketedStart(int offset)
		{
			return offset < upToOffset && acquiredLineContents[offset] == '[';
		}

		private bool Scan_BracketedStart(int offset, ref int endOffset)
		{
			if (Test_BracketedStart(offset))
			{
				endOffset = offset + 1;

				return true;
			}

			return false;
		}

		private bool Test_BracketedEnd(int offset)
		{
			return offset < upToOffset && acquiredLineContents[offset] == ']';
		}

		private bool Scan_BracketedEnd(int offset, ref int endOffset)
		{
			if (Test_BracketedEnd(offset))
			{
				endOffset = offset + 1;

				return true;
			}

			return false;
		}
	}
}
