// Stand-in for the maker's application framework (AbGui): the result a message box closes with.
using System;
using System.Windows;

namespace AbGui.Controls.Dialogs.AbMessageBox.Interfaces
{
    public class MessageBoxResultArgs : EventArgs
    {
        public MessageBoxResult Result { get; }

        public MessageBoxResultArgs(MessageBoxResult result)
        {
            Result = result;
        }
    }
}
