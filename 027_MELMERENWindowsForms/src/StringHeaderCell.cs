namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Represents an edittable <see cref="HeaderControl"/> cell, which contains string and holds simple static image.
	/// </summary>
	public class StringHeaderCell : EditableTextHeaderCell
	{
		private string text;

		public StringHeaderCell(string text, bool editable)
		{
			this.text = text;
			this.IsEditableInternal = editable;
		}

		#region Overridable Accessors
		public override string Text
		{
			get {return this.text;}
			set
			{
				// The cell is re-measured only when the text actually changes.
				if (value != this.text)
				{
					this.text = value;

					this.NotifyContentChanged();
				}
			}
		}
		#endregion
	}
}
