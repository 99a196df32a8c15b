/*
 * Strongly typed wrapper over the base message queue: each method forwards to the base method and
 * casts the returned message to Baltie2DMessage, which throws InvalidCastException if the base
 * queue hands back a message of another type.
 */
namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// This is a strongly typed message queue class.
	/// </summary>
	public class Baltie2DMessageQueue : MELMEREN.Baltie.BaltieMessageQueueBase
	{
		public void QueueUp(Baltie2DMessage msg)
		{
			base.QueueUp(msg);
		}
		
		public new Baltie2DMessage Get(Baltie2D from, string text)
		{
			return (Baltie2DMessage)base.Get(from, text);
		}
		
		public new Baltie2DMessage WaitFor(Baltie2D from, string text, int millisecondsTimeout)
		{
			return (Baltie2DMessage)base.WaitFor(from, text, millisecondsTimeout);
		}

		public new Baltie2DMessage WaitFor(Baltie2D from, string text)
		{
			return (Baltie2DMessage)base.WaitFor(from, text);
		}
	}
}
