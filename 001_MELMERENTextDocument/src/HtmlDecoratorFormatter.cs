using System;
using System.IO;
using System.Globalization;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Outputs HTML formatted text from a <see cref="DecoratorStreamer"/>.
	/// </summary>
	public class HtmlDecoratorFormatter : AbstractDecoratorFormatter
	{
		/// <summary>
		/// Whether or not to write &lt;br/&gt; tag to 
		/// <see cref="HtmlDecoratorFormatter.TextWriter"/>.
		/// </summary>
		public bool WriteNewLineTag
		{
			get
			{
				return this.writeNewLineTag;
			}
			set
			{
				this.writeNewLineTag = value;
			}
		}

		/// <summary>
		/// The extra EOS characters to write to the <see cref="HtmlDecoratorFormatter.TextWriter"/>.
		/// </summary>
		public string ExtraLineTerminationString
		{
			get
			{
				return this.extraLineTerminationString;
			}
			set
			{
				this.extraLineTerminationString = value;
			}
		}

		/// <summary>
		/// The entity representing whitespace.
		/// </summary>
		public string WhitespaceEntity
		{
			get
			{
				return this.whitespaceEntity;
			}
			set
			{
				this.whitespaceEntity = value;
			}
		}

		bool writeNewLineTag = true;
		string extraLineTerminationString = string.Empty;
		string whitespaceEntity = "&nbsp;";
		TextWriter writer;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="writer"><see cref="TextWriter"/> to output formatted html to</param>
		public HtmlDecoratorFormatter(TextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			this.writer = writer;
		}

		/// <summary>
		/// Writes a line.
		/// </summary>
		public override void WriteLine()
		{
			// The extra termination string is written before the line break, even when it is
			// empty.
			this.writer.Write(ExtraLineTerminationString);
			if (this.writeNewLineTag)
			{
				this.writer.WriteLine("<br/>");
			}
			else
			{
				this.writer.WriteLine();
			}
		}

		/// <summary>
		/// Writes a word.
		/// </summary>
		/// <param name="text">word</param>
		/// <param name="word">conifguration for word</param>
		public override void WriteWord(string text, TextColorConfiguration word)
		{
			bool hasChange = false;
			// Black is treated as the default colour and gets no font tag; any other colour,
			// including near-black, is wrapped.
			if (System.Drawing.Color.Black != word.TextColor)
			{
				hasChange = true;
			}

			if (hasChange)
			{
				// ColorTranslator may yield a named colour rather than a hex value; it is
				// lower-cased with the invariant culture so output does not vary with locale.
				this.writer.Write("<font color='" + System.Drawing.ColorTranslator.ToHtml(word.TextColor).ToLower(CultureInfo.InvariantCulture) + "'>");
			}

			HtmlEncode(text);

			if (hasChange)
			{
				this.writer.Write("</font>");
			}
		}

		void HtmlEncode(string s)
		{
			if (s == null)
			{
				return;
			}

			bool lastWasSpace = false;
			int i = 0;
			int count = s.Length;
			char ch;
			while (i < count)
			{
				ch = s[i];
				switch (ch)
				{
					case ' ':
						// A lone space, or any space after another space, becomes the whitespace
						// entity so browsers keep runs of blanks; the first space of a run stays
						// plain to allow wrapping.
						if (!lastWasSpace && count != 1)
						{
							this.writer.Write(" ");
						}
						else
						{
							this.writer.Write(whitespaceEntity);
						}
						lastWasSpace = true;
						break;
					case '<':
						this.writer.Write("&lt;");
						lastWasSpace = false;
						break;
					case '>':
						this.writer.Write("&gt;");
						lastWasSpace = false;
						break;
					case '"':
						this.writer.Write("&quot;");
						lastWasSpace = false;
						break;
					case '&':
						this.writer.Write("&amp;");
						lastWasSpace = false;
						break;
					case '=':
					default:
						// Characters from 160 to 255 become numeric entities, for example 233
						// becomes "&#233;"; characters outside that range are written as they are.
						if (ch >= '\x00a0' && ch < '\x0100')
						{
							this.writer.Write("&#" + ((int)ch).ToString(NumberFormatInfo.InvariantInfo) + ";");
						}
						else
						{
							this.writer.Write(ch);
						}
						lastWasSpace = false;
						break;
				}
				i++;
			}

		}
	}
}
