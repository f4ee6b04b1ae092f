/*
 * Backs a password prompt for a file. It shows only the file's name, validates each new password
 * before storing it, and reports the Open and Close buttons to the message box host through
 * ButtonClicked as OK and Cancel.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;

namespace EasyPDF.ViewModel.ViewModels
{
    public class PasswordInputViewModel
        : BaseViewModel,
          IAbMessageBoxResultCommand
    {
        private string _password;

        public string FileName { get; }

        public ICommand OpenCommand { get; }

        public ICommand CloseCommand { get; }

        public event ButtonClicked ButtonClicked;

        public string Password
        {
            get => _password;
            set
            {
                Validate(value, nameof(Password));
                SetProperty(ref _password, value);
            }
        }

        /// <summary>
        /// Creates one instance per file path.
        /// </summary>
        public delegate PasswordInputViewModel Factory(string filePath);

        public PasswordInputViewModel(string filePath)
        {
            FileName = Path.GetFileName(filePath);

            OpenCommand = new RelayCommand(o => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK)));
            CloseCommand = new RelayCommand(o => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
        }
    }
}
