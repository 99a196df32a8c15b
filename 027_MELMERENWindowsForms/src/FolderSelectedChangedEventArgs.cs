/*
 * Carries the path of a newly selected folder to event handlers. The path is set once and cannot
 * be changed.
 */
using System;
namespace MELMEREN.Windows.Forms
{
    public class FolderSelectedChangedEventArgs : EventArgs
    {
        private string selectedFolderPath;

        internal FolderSelectedChangedEventArgs(string selectedPath)
        {
            selectedFolderPath = selectedPath;
        }

        public string SelectedFolderPath { get { return selectedFolderPath; } }
    }
}
