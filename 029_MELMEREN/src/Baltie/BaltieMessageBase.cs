using System;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// A text message one Baltie sends another; the typed message classes of the 2D and 3D
	/// Balties derive from it.
	/// </summary>
	public class BaltieMessageBase
	{
		private readonly object from;
		private readonly object to;
		private readonly string text;

		/// <param name="from">The Baltie that sends the message.</param>
		/// <param name="to">The Baltie the message is for, or null when it goes to every Baltie.</param>
		/// <param name="text">The text of the message.</param>
		public BaltieMessageBase(object from, object to, string text)
		{
			this.from = from;
			this.to = to;
			this.text = text;
		}

		/// <summary>The Baltie that sent the message.</summary>
		public object From
		{
			get { return from; }
		}

		/// <summary>The Baltie the message is for; null for a message sent to every Baltie.</summary>
		public object To
		{
			get { return to; }
		}

		/// <summary>The text of the message.</summary>
		public string Text
		{
			get { return text; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
