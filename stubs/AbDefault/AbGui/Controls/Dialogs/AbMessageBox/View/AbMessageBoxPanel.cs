// Stand-in for the maker's application framework (AbGui): the layer of the main window that holds
// the open message boxes.
using System.Windows.Controls;

namespace AbGui.Controls.Dialogs.AbMessageBox.View
{
    /// <summary>
    /// Each open message box is one child covering the window; the last one opened lies on top.
    /// Without children the panel has no background, so clicks reach the window below.
    /// </summary>
    public class AbMessageBoxPanel : Grid
    {
        /// <summary>
        /// True while a message box is open.
        /// </summary>
        public bool HasChildren => Children.Count > 0;
    }
}
