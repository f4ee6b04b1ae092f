// Replacement for the Ookii.Dialogs.Wpf package (not served here): the folder picker, handing on
// to WPF's Microsoft.Win32.OpenFolderDialog.
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// Lets the user pick one folder.
    /// </summary>
    public class VistaFolderBrowserDialog
    {
        /// <summary>
        /// The chosen folder after <see cref="ShowDialog"/> returned true.
        /// </summary>
        public string SelectedPath { get; private set; }

        /// <summary>
        /// Shows the dialog over the active window; true when a folder was chosen.
        /// </summary>
        public bool? ShowDialog()
        {
            var dialog = new OpenFolderDialog();
            var result = dialog.ShowDialog();
            if (result == true)
            {
                SelectedPath = dialog.FolderName;
            }

            return result;
        }
    }
}
