using System;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Represents a <see cref="HeaderControl"/> cell that holds one of the prespecified choices.
	/// Double-clicking allows to choose from the list of choices.
	/// </summary>
	public class ChoiceHeaderCell : EditableChoiceHeaderCell
	{
		private int index;

		/// <summary>
		/// Initializes a <see cref="HeaderControl"/> cell instance that holds items from the specified list of strings.
		/// </summary>
		/// <param name="texts">The array of strings to hold.</param>
		public ChoiceHeaderCell(string[] texts) : this(texts, -1)
		{}

		/// <summary>
		/// Initializes a <see cref="HeaderControl"/> cell instance that holds items from the specified list of strings
		/// and initializes it with an index value.
		/// </summary>
		/// <param name="texts">The array of strings to hold.</param>
		/// <param name="index">The initial index.</param>
		public ChoiceHeaderCell(string[] texts, int index) : base(texts)
		{
			// An initial index outside 0 to Choices-1 becomes -1, which means no choice.
			this.index = index >= 0 && index < this.Choices ? index : -1;
		}

		#region Overridable Accessors
		public override int Index
		{
			get {return this.index;}
			set
			{
				// Values out of range become -1 instead of throwing, and the cell is re-measured
				// only when the index changes.
				if (value < -1 || value >= this.Choices)
				{
					value = -1;
				}

				if (value != this.index)
				{
					this.index = value;

					this.NotifyContentChanged();
				}
			}
		}
		#endregion
	}
}
