using System.Windows.Forms;
using MELMEREN.Win32;
using MELMEREN.Drawing;
using System.Windows.Forms.Design;
using System.Security;
using System.Security.Permissions;

namespace MELMEREN.Windows.Forms {
	#region class FolderBrowseDialog
	/// <summary>
	/// Lets the user choose a folder. Each chosen folder is offered through
	/// <see cref="SelectedChanged"/>, whose handler may refuse it with
	/// <see cref="EnableOkButton"/>(false); the dialog then opens again at that folder until the
	/// user picks one that is accepted or cancels. Shown through the Windows Forms folder browser,
	/// which also runs where the shell's own dialog does not.
	/// </summary>
	public class FolderBrowseDialog : System.ComponentModel.Component {
		private FolderBrowseFlags browseFlags = FolderBrowseFlags.ReturnOnlyFSDirs;
		private string title;
		private string folderPath = string.Empty;
		private bool okEnabled;

		/// <summary>
		/// Of the shell's flags, NoNewFolderButton is honoured; the others describe the shell
		/// dialog and are kept only for callers that set them.
		/// </summary>
		public FolderBrowseFlags BrowseFlags {
			get { return browseFlags; }
			set { browseFlags = value; }
		}

		/// <summary>
		/// Text shown above the folder tree.
		/// </summary>
		public string Title {
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// The chosen folder; also where the dialog starts.
		/// </summary>
		public string FolderPath {
			get { return folderPath; }
			set { folderPath = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// Occurs when a folder is chosen, before the dialog accepts it.
		/// </summary>
		public event FolderSelectedChangedEventHandler SelectedChanged;

		/// <summary>
		/// Accepts (true) or refuses (false) the folder being offered through SelectedChanged.
		/// </summary>
		public void EnableOkButton( bool enable ) {
			okEnabled = enable;
		}

		protected virtual void OnSelectedChanged( FolderSelectedChangedEventArgs e ) {
			if( SelectedChanged != null ) {
				SelectedChanged( this, e );
			}
		}

		/// <summary>
		/// Returns true when a folder was chosen and accepted; <see cref="FolderPath"/> then holds it.
		/// </summary>
		public bool ShowDialog( IWin32Window owner ) {
			using( FolderBrowserDialog dialog = new FolderBrowserDialog() ) {
				dialog.Description = title == null ? string.Empty : title;
				dialog.ShowNewFolderButton = ( browseFlags & FolderBrowseFlags.NoNewFolderButton ) == 0;
				dialog.SelectedPath = folderPath;
				while( dialog.ShowDialog( owner ) == DialogResult.OK ) {
					okEnabled = true;
					OnSelectedChanged( new FolderSelectedChangedEventArgs( dialog.SelectedPath ) );
					if( okEnabled ) {
						folderPath = dialog.SelectedPath;
						return true;
					}
				}
				return false;
			}
		}
	}
	#endregion class FolderBrowseDialog
}
