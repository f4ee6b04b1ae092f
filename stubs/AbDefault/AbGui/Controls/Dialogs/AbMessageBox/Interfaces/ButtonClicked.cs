// Stand-in for the maker's application framework (AbGui): handler of IAbMessageBoxResultCommand.ButtonClicked.
namespace AbGui.Controls.Dialogs.AbMessageBox.Interfaces
{
    public delegate void ButtonClicked(object sender, MessageBoxResultArgs args);
}
