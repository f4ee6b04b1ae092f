// Stand-in for the maker's application framework (AbGui): content shown in an AbMessageBox reports
// the chosen button through this interface.
namespace AbGui.Controls.Dialogs.AbMessageBox.Interfaces
{
    public interface IAbMessageBoxResultCommand
    {
        /// <summary>
        /// Raised when a button of the content is clicked; the message box then closes with the
        /// result carried by the arguments.
        /// </summary>
        event ButtonClicked ButtonClicked;
    }
}
