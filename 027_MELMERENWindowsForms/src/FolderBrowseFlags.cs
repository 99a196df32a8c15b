using System;
using MELMEREN.Collections.Generic;
using MELMEREN.Windows.Forms;
using MELMEREN.Threading;

namespace MELMEREN.Windows.Forms {
	[Flags]
	public enum FolderBrowseFlags {
		ReturnOnlyFSDirs   = 0x0001,  // For finding a folder to start document searching
		DontGoBelowDomain  = 0x0002,  // For starting the Find Computer
		ShowStatusText     = 0x0004,  // this includes the status line
		ReturnFSancestors  = 0x0008,  // do we return ITEMIDLIST ancestors as well
		EditBox            = 0x0010,  // add an editbox to the dialog
		Validate           = 0x0020,  // insist on valid result in edit box
		NoNewFolderButton  = 0x0200,  // also removes the context menu
		BrowseForComputer  = 0x1000,  // UI to search for computers
		BrowseForPrinter   = 0x2000,  // UI to search for printers
		IncludeFiles       = 0x4000,  // retain FILES in the file system name space
	}
}
