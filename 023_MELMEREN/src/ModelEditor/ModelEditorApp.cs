namespace MELMEREN.ModelEditor
{
	using System;
	using System.Windows.Forms;
	using MELMEREN.XSpace;

	/// <summary>
	/// Provides a component for displaying a XEngine model editor.
	/// </summary>
	public sealed class ModelEditorApp
	{
		#region Private Member Variables
		/// <summary>
		/// One form is kept and reused across calls and is made again only after it is disposed.
		/// </summary>
		private static ModelEditorForm modelEditorForm;
		#endregion


		#region Constructors

		// private so noonce can construct us except us.
		private ModelEditorApp() {}

		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public static void Dispose()
		{
			if (modelEditorForm != null)
			{
				modelEditorForm.Dispose();
                modelEditorForm = null;
			}
		}

		/// <summary>
		/// Shows the model editor form.
		/// </summary>
		/// <param name="owner">Any object that implements System.Windows.Forms.IWin32Window and represents the top-level window that will own this form.</param>
		public static void Show(IWin32Window owner)
		{
			Show(owner, null);
		}

		/// <summary>
		/// Shows the model editor form.
		/// </summary>
		/// <param name="owner">Any object that implements System.Windows.Forms.IWin32Window and represents the top-level window that will own this form.</param>
		/// <param name="selectedModel">The selected model.</param>
		public static void Show(IWin32Window owner, XModel selectedModel)
		{
			XScreen defaultScreen = MELMEREN.XSpace.XSpace.DefaultScreen;

			// Without a reset device nothing is shown and the engine's running state is left as it
			// was.
			if (defaultScreen == null ||
				defaultScreen.DeviceReseted == false)
			{
				return;
			}

			// True when the engine was running on entry; it is compared again at the end to
			// restore that state.
			bool startStopped = MELMEREN.XSpace.XSpace.IsRunning;

			if (startStopped == false)
			{
				MELMEREN.XSpace.XSpace.StartAll();
			}

			if (owner != null &&
				owner is Control &&
				((Control)owner).IsDisposed)
			{
				// A disposed owner cannot own the dialog, so the dialog is shown without one.
				owner = null;
			}

			bool oldCloseOnEdit = MELMEREN.XSpace.XModelViewerForm.CloseOnEdit;

			// Viewer windows close when editing starts while this dialog is open; the old setting
			// comes back after it.
			MELMEREN.XSpace.XModelViewerForm.CloseOnEdit = true;

			if (modelEditorForm == null ||
				modelEditorForm.IsDisposed)
			{
				modelEditorForm = new ModelEditorForm();
			}

			try
			{
				if (selectedModel != null)
				{
					modelEditorForm.SelectedModel = selectedModel;
				}

				modelEditorForm.ShowDialog(owner);
			}
			catch (ObjectDisposedException) // for closing the application while open.
			{
				try
				{
					// After the form was disposed during the first show, one fresh form gets a
					// single retry; a second failure is reported and not retried.
					modelEditorForm = new ModelEditorForm();

					if (selectedModel != null)
					{
						modelEditorForm.SelectedModel = selectedModel;
					}

					modelEditorForm.ShowDialog(owner);
				}
				catch (ObjectDisposedException ode)
				{
					MELMEREN.IDE.Controls.HandledExceptionForm.ShowHandledException(ode);
					Application.OnThreadException(ode);
				}
			}

			MELMEREN.XSpace.XModelViewerForm.CloseOnEdit = oldCloseOnEdit;

			// The engine's running state is restored to what it was on entry, whichever way the
			// dialog changed it.
			if (startStopped != MELMEREN.XSpace.XSpace.IsRunning)
			{
				if (startStopped)
				{
					MELMEREN.XSpace.XSpace.StartAll();
				}
				else
				{
					MELMEREN.XSpace.XSpace.Stop();
				}
			}
		}
	}
}
