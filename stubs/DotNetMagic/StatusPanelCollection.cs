// Stand-in for Crownwood DotNetMagic's Controls.StatusPanelCollection: the panels of a StatusBarControl.
using System.Collections;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// The panels of a <see cref="StatusBarControl"/>, left to right.
	/// </summary>
	public class StatusPanelCollection : CollectionBase
	{
		private readonly StatusBarControl owner;

		internal StatusPanelCollection(StatusBarControl owner)
		{
			this.owner = owner;
		}

		public StatusPanel this[int index]
		{
			get { return (StatusPanel)List[index]; }
		}

		public int Add(StatusPanel panel)
		{
			return List.Add(panel);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			owner.Controls.Add((StatusPanel)value);
			owner.PerformLayout();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			owner.Controls.Remove((StatusPanel)value);
			owner.PerformLayout();
		}

		protected override void OnClearComplete()
		{
			owner.Controls.Clear();
			owner.PerformLayout();
		}
	}
}
