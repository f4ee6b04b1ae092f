/*
 * Backs a password prompt for export shown in a message box. It holds the password and its
 * repetition, shows a hint while the two differ, and turns each of its three commands into a
 * ButtonClicked event carrying a MessageBoxResult. Cancel maps to Cancel, saving with a password
 * to Yes, and saving without one to OK, so the box's owner reads the user's choice from that
 * value. Saving is enabled only when a non-blank password has been typed identically twice.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using EasyPDF.Interfaces;
using System.Windows;
using System.Windows.Input;

namespace EasyPDF.ViewModel.ViewModels
{
    internal class PasswordExportViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
        private string _password;
        private string _passwordRepeated;

        public event ButtonClicked ButtonClicked;

        public bool ShowWithoutPasswordButton { get; }

        public IDocument Document
        {
            get;
            private set;
        }

        public ICommand CancelCommand
        {
            get;
        }

        public ICommand SaveCommand
        {
            get;
        }

        public ICommand SaveWithoutPasswordCommand
        {
            get;
        }

        public string PasswordRepeated
        {
            get
            {
                return _passwordRepeated;
            }

            set
            {
                // The hint's change notice is raised only when the value really changed; Password
                // below follows the same rule, so the hint stays in step with both fields.
                if(SetProperty(ref _passwordRepeated, value))
                    InvokePropertyChanged(nameof(ShowWrongPasswordHint));
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                if(SetProperty(ref _password, value))
                    InvokePropertyChanged(nameof(ShowWrongPasswordHint));
            }
        }

        public bool ShowWrongPasswordHint
        {
            // Compared without trimming; two nulls count as equal, so the hint stays hidden before
            // anything is typed.
            get { return _password != _passwordRepeated; }
        }

        public PasswordExportViewModel(IDocument document, bool showWithoutPasswordButton)
        {
            Document = document;
            ShowWithoutPasswordButton = showWithoutPasswordButton;
            CancelCommand = new RelayCommand(
                (o) => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
            SaveCommand = new RelayCommand(
                (o) => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Yes)),
                CanSave);
            SaveWithoutPasswordCommand = new RelayCommand(
                (o) => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK)));
        }

        private bool CanSave(object obj)
        {
            // Whitespace-only passwords are refused even when repeated identically; for example,
            // two spaces typed twice keep Save disabled while the hint stays hidden.
            return !string.IsNullOrWhiteSpace(Password) && Password == PasswordRepeated;
        }
    }
}
