using System;
using System.Windows.Forms;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Lets the user pick a model in a <see cref="XModelViewerForm"/> window. The window is
	/// not modal: <see cref="ActivateViewer(IWin32Window)"/> returns at once, and
	/// <see cref="ViewerDeactived"/> is raised when the window closes, with
	/// <see cref="SelectedModel"/> holding the model picked, or null when none was.
	/// </summary>
	public class XModelViewer
	{
		#region Fields

		private XModelViewerForm form;
		private XModel selectedModel;
		private EventHandler viewerDeactived;

		#endregion

		#region Properties and events

		/// <summary>
		/// The model selected in the open window, or, once it closed, the model picked in it.
		/// </summary>
		public XModel SelectedModel
		{
			get
			{
				XModelViewerForm f = form;
				return f != null ? f.SelectedModel : selectedModel;
			}
		}

		/// <summary>
		/// Raised when the window closes.
		/// </summary>
		public event EventHandler ViewerDeactived
		{
			add { viewerDeactived += value; }
			remove { viewerDeactived -= value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Opens the window on every kind of model.
		/// </summary>
		/// <param name="owner">The window that owns the viewer window; may be null.</param>
		public void ActivateViewer(IWin32Window owner)
		{
			ActivateViewer(owner, XModelFilter.None);
		}

		/// <summary>
		/// Opens the window on the models that pass <paramref name="filter"/>; an open window is
		/// closed first, as if nothing was picked in it.
		/// </summary>
		/// <param name="owner">The window that owns the viewer window; may be null.</param>
		/// <param name="filter">The kinds of models listed.</param>
		public void ActivateViewer(IWin32Window owner, XModelFilter filter)
		{
			if (form != null)
			{
				form.DialogResult = DialogResult.Cancel;
				form.Close();
			}

			selectedModel = null;
			form = new XModelViewerForm(filter);
			form.FormClosed += new FormClosedEventHandler(formClosed);
			form.Show(owner);
		}

		/// <summary>
		/// Raises <see cref="ViewerDeactived"/>.
		/// </summary>
		protected virtual void OnViewerDeactived(EventArgs e)
		{
			if (viewerDeactived != null)
			{
				viewerDeactived(this, e);
			}
		}

		#endregion

		#region Event handlers

		private void formClosed(object sender, FormClosedEventArgs e)
		{
			XModelViewerForm f = (XModelViewerForm)sender;
			f.FormClosed -= new FormClosedEventHandler(formClosed);
			// Only a window closed by picking (OK, a double click or an edit request) hands on its
			// selection; Cancel and the close box pick nothing.
			selectedModel = f.DialogResult == DialogResult.OK ? f.SelectedModel : null;
			if (form == f)
			{
				form = null;
			}

			OnViewerDeactived(EventArgs.Empty);
		}

		#endregion
	}
}
