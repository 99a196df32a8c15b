/*
 * Gives the message queue typed access: each member forwards to BaltieMessageQueueBase and casts
 * the result to BaltieMessage, so an object of another type coming back makes the cast throw.
 */
namespace MELMEREN.Baltie
{
	/// <summary>
	/// This is a strongly typed message queue class.
	/// </summary>
	public class BaltieMessageQueue : BaltieMessageQueueBase
	{
		public void QueueUp(BaltieMessage msg)
		{
			base.QueueUp(msg);
		}

		public new BaltieMessage Get(Baltie from, string text)
		{
			return (BaltieMessage)base.Get(from, text);
		}

		public new BaltieMessage WaitFor(Baltie from, string text, int millisecondsTimeout)
		{
			return (BaltieMessage)base.WaitFor(from, text, millisecondsTimeout);
		}

		public new BaltieMessage WaitFor(Baltie from, string text)
		{
			return (BaltieMessage)base.WaitFor(from, text);
		}
	}
}
