/*
 * Base for navigator tree items that stores a collapsed and an expanded image index and reports
 * whichever matches the item's current Expanded state. It also narrows the inherited tree control
 * to NavigatorTree so subclasses can reach its settings, and gives subclasses an empty
 * context-menu hook to override.
 */
using System;
using System.Windows.Forms;
using MELMEREN.ObjectBrowser.Controls;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Localization;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	/// <summary>
	/// Базовый класс элементов дерева навигатора.
	/// </summary>
	internal abstract class BaseTreeItem : NavigatorTreeItem
	{
		private int _expandedImageIndex;
		private int _collapsedImageIndex;

		/// <summary>
		/// The as cast yields null when the hosting tree is not a NavigatorTree, and
		/// TreeControlSettings would then throw NullReferenceException.
		/// </summary>
		protected new NavigatorTree TreeControl
		{
			get { return base.TreeControl as NavigatorTree; }
		}

		protected NavigatorTree.NavigatorTreeSettings TreeControlSettings
		{
			get { return this.TreeControl.Settings; }
		}

		protected int CollapsedImageIndex
		{
			get { return _collapsedImageIndex; }
			set { _collapsedImageIndex = value; }
		}

		protected int ExpandedImageIndex
		{
			get { return _expandedImageIndex; }
			set { _expandedImageIndex = value; }
		}

		/// <summary>
		/// Read-only here: with collapsed index 3 and expanded index 4, an expanded item reports 4.
		/// </summary>
		public override int ImageIndex
		{
			get { return this.Expanded ? _expandedImageIndex : _collapsedImageIndex; }
		}
		#region Procedures
		protected virtual void ContextMenuPopup(object sender, EventArgs e)
		{}
		#endregion
	}
}
