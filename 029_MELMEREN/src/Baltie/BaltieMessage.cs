namespace MELMEREN.Baltie
{
	/// <summary>
	/// This is a strongly typed message class.
	/// </summary>
	public class BaltieMessage : BaltieMessageBase
	{
		public BaltieMessage(Baltie from, Baltie to, string text) : base(from, to, text) {}

		new public Baltie From
		{
			get { return (Baltie)base.From; }
		}
		new public Baltie To
		{
			get { return (Baltie)base.To; }
		}
	}
}
