namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// This is a strongly typed message class.
	/// </summary>
	public class Baltie2DMessage : MELMEREN.Baltie.BaltieMessageBase
	{
		public Baltie2DMessage(Baltie2D from, Baltie2D to, string text) : base(from, to, text) {}

		new public Baltie2D From
		{
			get { return (Baltie2D)base.From; }
		}
		new public Baltie2D To
		{
			get { return (Baltie2D)base.To; }
		}
	}
}
