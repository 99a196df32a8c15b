namespace MELMEREN.Win32 {
} // END namespace
