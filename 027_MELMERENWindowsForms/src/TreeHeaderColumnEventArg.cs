using System;


namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Represents data associated with Col* events related to header items.
	/// </summary>
	[
	Serializable()
	]
	public class TreeHeaderColumnEventArgs : EventArgs
	{
		/// <summary>
		/// Item and Button are fixed at construction. With the one-argument constructor, Button
		/// stays MouseButtons.None.
		/// </summary>
		private TreeHeaderColumn				item;
		private System.Windows.Forms.MouseButtons		enButton;

		/// <summary>
		/// Header column.
		/// </summary>
		public TreeHeaderColumn		Item
		{
			get
			{
				return item;
			}
		}

		/// <summary>
		/// Mouse button.
		/// </summary>
		public System.Windows.Forms.MouseButtons	Button
		{
			get
			{
				return enButton;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeHeaderColumnEventArgs(TreeHeaderColumn item)
		{
			this.item = item;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeHeaderColumnEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton)
		{
			this.item = item;
			this.enButton = enButton;
		}
	}

	/// <summary>
	/// Represents data associated with Col* events related to resizing/reordering header items.
	/// </summary>
	[
	Serializable()
	]
	public class TreeHeaderColumnConformableEventArgs : TreeHeaderColumnEventArgs
	{
		// private data
		private bool						bAccepted = true;

		/// <summary>
		/// Acceptance.
		/// </summary>
		public bool					Accepted
		{
			get
			{
				return bAccepted;
			}
			set
			{
				bAccepted = value;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeHeaderColumnConformableEventArgs(TreeHeaderColumn item) : base(item) {}

		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeHeaderColumnConformableEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton) : base(item, enButton) {}
	}

	/// <summary>
	/// Represents data associated with Col*Changed events.
	/// </summary>
	[
	Serializable()
	]
	public class TreeHeaderColumnWidthEventArgs : TreeHeaderColumnEventArgs
	{
		// private data
		private int							cxWidth;

		/// <summary>
		/// Column width.
		/// </summary>
		public int								Width
		{
			get
			{
				return cxWidth;
			}
		}


		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnWidthEventArgs(TreeHeaderColumn item) : base(item) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnWidthEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton) : base(item, enButton) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnWidthEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton, int cxWidth) : base(item, enButton)
		{
			this.cxWidth = cxWidth;
		}
	}

	/// <summary>
	/// Represents data associated with Col*Changing events.
	/// </summary>
	[
	Serializable()
	]
	public class TreeHeaderColumnWidthConformableEventArgs : TreeHeaderColumnWidthEventArgs
	{
		// private data
		private bool					bAccepted = true;

		/// <summary>
		/// Acceptance.
		/// </summary>
		public bool					Accepted
		{
			get
			{
				return bAccepted;
			}
			set
			{
				bAccepted = value;
			}
		}


		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnWidthConformableEventArgs(TreeHeaderColumn item) : base(item) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnWidthConformableEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton) : base(item, enButton) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnWidthConformableEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton, int cxWidth) : base(item, enButton, cxWidth) {}
	}

	/// <summary>
	/// Represents data associated with Col*Changed events.
	/// </summary>
	[
	Serializable()
	]
	public class TreeHeaderColumnOrderEventArgs : TreeHeaderColumnEventArgs
	{
		// private data
		private int							iOrder = -1;

		/// <summary>
		/// Column order.
		/// </summary>
		public int								Order
		{
			get
			{
				return iOrder;
			}
		}


		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnOrderEventArgs(TreeHeaderColumn item) : base(item) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnOrderEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton) : base(item, enButton) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnOrderEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton, int iOrder) : base(item, enButton)
		{
			this.iOrder = iOrder;
		}
	}

	/// <summary>
	/// Represents data associated with Col*Change events.
	/// </summary>
	[
	Serializable()
	]
	public class TreeHeaderColumnOrderConformableEventArgs : TreeHeaderColumnOrderEventArgs
	{
		// private data
		private bool					bAccepted = true;

		/// <summary>
		/// Acceptance.
		/// </summary>
		public bool					Accepted
		{
			get
			{
				return bAccepted;
			}
			set
			{
				bAccepted = value;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnOrderConformableEventArgs(TreeHeaderColumn item) : base(item) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnOrderConformableEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton) : base(item, enButton) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeHeaderColumnOrderConformableEventArgs(TreeHeaderColumn item, System.Windows.Forms.MouseButtons enButton, int iOrder) : base(item, enButton, iOrder) {}
	}
}
