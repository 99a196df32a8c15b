using System;
using System.IO;
using System.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Remembers the last used directory
	/// </summary>
	public class PersistFileDialog
	{
		private XUserSettings.Key lkey;
		private string property;
		private string defaultDirectory;

		/// <summary>
		/// Shows a dialog and remembers the directory.
		/// </summary>
		/// <param name="dialog"></param>
		public DialogResult ShowDialog(FileDialog dialog)
		{
			// Shows the dialog without an owner window.
			return ShowDialog(dialog, null);
		}

		/// <summary>
		/// Shows a dialog and remembers the directory.
		/// </summary>
		/// <param name="dialog"></param>
		public DialogResult ShowDialog(FileDialog dialog, IWin32Window window)
		{
			if (dialog == null)
			{
				throw new ArgumentNullException("dialog");
			}

			// A null value means no folder is stored yet, so the default folder is used.
			string sDir=lkey[property];
			if (sDir==null)
			{
				sDir = defaultDirectory;
			}

			dialog.InitialDirectory = sDir;
            DialogResult dr;
            // If the dialog throws a NullReferenceException or SEHException, the user can retry.
            // Cancel returns Cancel, as if the dialog had been dismissed.
            while (true)
            {
                try
                {
                    dr = dialog.ShowDialog(window);
                }
                catch (NullReferenceException nre)
                {
                    DialogResult result = MessageBox.Show("Error in external component - " + nre.Message, "Error",
                        MessageBoxButtons.RetryCancel);
                    if (result == DialogResult.Retry)
                        continue;
                    return DialogResult.Cancel;
                }
                catch (System.Runtime.InteropServices.SEHException she)
                {
                    DialogResult result = MessageBox.Show("Error in external component - " + she.Message, "Error",
                        MessageBoxButtons.RetryCancel);
                    if (result == DialogResult.Retry)
                        continue;
                    return DialogResult.Cancel;
                }
                break;
            }

			// The folder is stored only on OK. With multiple selection, FileName is the first
			// selected file.
			if (dr==DialogResult.OK)
			{
				lkey[property] = Path.GetDirectoryName(dialog.FileName);
			}

			return dr;
		}

        /// <summary>
        /// Create a persist dialog object
        /// </summary>
        /// <param name="key">The settings file in which to save the last used directory</param>
        /// <param name="property">The name of the property to save the last used directory in.</param>
        /// <param name="defaultDirectory">Default directory to display the first time the dialog is shown.</param>
        public PersistFileDialog(XUserSettings.Key key, string property, string defaultDirectory)
        {
            // An empty property name also throws ArgumentNullException, without a parameter name.
            if (key == null || property == null || property.Length == 0)
            {
                throw new ArgumentNullException();
            }

            lkey = key;
            this.property = property;

            // Null defaults to the user's Personal (Documents) folder. An empty string is kept as
            // given.
            if (defaultDirectory == null)
            {
                defaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            this.defaultDirectory = defaultDirectory;
        }

        public PersistFileDialog(XUserSettings.Key key, string property)
            :
            this(key, property, null)
        {
        }
	}
}
