using System;
using System.Collections.Generic;
using System.Threading;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// The messages that came to one Baltie, in the order they came. A message is taken out by
	/// its sender and text; a null sender or text matches any. Safe for use from several threads.
	/// </summary>
	public class BaltieMessageQueueBase
	{
		private readonly List<BaltieMessageBase> messages = new List<BaltieMessageBase>();

		/// <summary>Puts a message at the end of the queue and wakes those waiting for one.</summary>
		public void QueueUp(BaltieMessageBase message)
		{
			if (message == null)
				throw new ArgumentNullException("message");
			lock (messages)
			{
				messages.Add(message);
				Monitor.PulseAll(messages);
			}
		}

		/// <summary>
		/// Takes out the first message in the queue from <paramref name="from"/> with the text
		/// <paramref name="text"/> (null matches any), or gives null when none is there.
		/// </summary>
		public BaltieMessageBase Get(object from, string text)
		{
			lock (messages)
			{
				for (int i = 0; i < messages.Count; i++)
				{
					BaltieMessageBase message = messages[i];
					if ((from == null || object.ReferenceEquals(from, message.From)) &&
						(text == null || string.Equals(text, message.Text, StringComparison.Ordinal)))
					{
						messages.RemoveAt(i);
						return message;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Takes out a matching message as <see cref="Get"/> does, waiting until one comes.
		/// </summary>
		public BaltieMessageBase WaitFor(object from, string text)
		{
			return WaitFor(from, text, Timeout.Infinite);
		}

		/// <summary>
		/// Takes out a matching message as <see cref="Get"/> does, waiting at most
		/// <paramref name="millisecondsTimeout"/> ms for one to come (a negative time waits
		/// without limit, 0 does not wait); gives null when none came in time.
		/// </summary>
		public BaltieMessageBase WaitFor(object from, string text, int millisecondsTimeout)
		{
			DateTime deadline = millisecondsTimeout < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
			lock (messages)
			{
				while (true)
				{
					BaltieMessageBase message = Get(from, text);
					if (message != null)
						return message;
					if (millisecondsTimeout < 0)
					{
						Monitor.Wait(messages);
					}
					else
					{
						TimeSpan left = deadline - DateTime.UtcNow;
						if (left <= TimeSpan.Zero)
							return null;
						Monitor.Wait(messages, left);
					}
				}
			}
		}
	}
}
