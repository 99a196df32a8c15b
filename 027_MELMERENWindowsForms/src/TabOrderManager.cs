using System;
using System.Collections;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Gives the controls of a container tab indexes that follow their places on screen, level
	/// by level: the children of each control are numbered from 0 in the chosen reading order,
	/// and then their own children the same way.
	/// </summary>
	public class TabOrderManager
	{
		/// <summary>
		/// The reading order of the tab indexes.
		/// </summary>
		public enum TabScheme
		{
			/// <summary>Tab indexes are left as they are.</summary>
			None,
			/// <summary>Row by row: top to bottom, and left to right within a row.</summary>
			AcrossFirst,
			/// <summary>Column by column: left to right, and top to bottom within a column.</summary>
			DownFirst
		}

		/// <summary>
		/// Orders controls by their locations in the given scheme.
		/// </summary>
		private sealed class LocationComparer : IComparer
		{
			private readonly TabScheme scheme;

			public LocationComparer(TabScheme scheme)
			{
				this.scheme = scheme;
			}

			public int Compare(object x, object y)
			{
				Control a = (Control)x;
				Control b = (Control)y;
				int result;
				if (scheme == TabScheme.AcrossFirst)
				{
					result = a.Top.CompareTo(b.Top);
					if (result == 0)
						result = a.Left.CompareTo(b.Left);
				}
				else
				{
					result = a.Left.CompareTo(b.Left);
					if (result == 0)
						result = a.Top.CompareTo(b.Top);
				}
				// Controls at the same place keep their current tab order.
				return result != 0 ? result : a.TabIndex.CompareTo(b.TabIndex);
			}
		}

		private readonly Control container;

		public TabOrderManager(Control container)
		{
			if (container == null)
				throw new ArgumentNullException("container");

			this.container = container;
		}

		/// <summary>
		/// Renumbers the tab indexes of all controls inside the container in the given scheme.
		/// </summary>
		public void SetTabOrder(TabScheme scheme)
		{
			if (scheme == TabScheme.None)
				return;

			SetTabOrder(container, new LocationComparer(scheme));
		}

		private static void SetTabOrder(Control parent, IComparer comparer)
		{
			ArrayList children = new ArrayList(parent.Controls);
			children.Sort(comparer);
			for (int i = 0; i < children.Count; i++)
			{
				Control child = (Control)children[i];
				child.TabIndex = i;
				if (child.Controls.Count > 0)
					SetTabOrder(child, comparer);
			}
		}
	}
}
