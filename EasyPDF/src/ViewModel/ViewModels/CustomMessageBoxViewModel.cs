/*
 * Drives a configurable message box. The MessageBoxButton set chosen by the caller decides which
 * of the four buttons are visible, and the optional default result decides which button is flagged
 * as default. Each command raises ButtonClicked with its matching MessageBoxResult and does
 * nothing else. Apart from DoNotShowAgain, every property is fixed in the constructor. The
 * checkbox value is the one thing a bound view can write back.
 */
using System.Windows;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using EasyPDF.Model;


namespace EasyPDF.ViewModel.ViewModels
{
    public class CustomMessageBoxViewModel : BaseViewModel, IAbMessageBoxResultCommand
    {
        public event ButtonClicked ButtonClicked;

        public UserPromptTexts Texts { get; }

        public ICommand OkCommand { get; }
        public ICommand YesCommand { get; }
        public ICommand NoCommand { get; }
        public ICommand CancelCommand { get; }

        public MessageBoxButton Buttons { get; }
        public MessageBoxResult? DefaultResult { get; }

        public Visibility OkVisibility { get; }
        public Visibility YesVisibility { get; }
        public Visibility NoVisibility { get; }
        public Visibility CancelVisibility { get; }
        public Visibility DoNotShowAgainVisibility { get; }

        public bool IsOkDefault { get; }
        public bool IsYesDefault { get; }
        public bool IsNoDefault { get; }
        public bool IsCancelDefault { get; }

        /// <summary>
        /// Settable so the view's checkbox can bind two-way; whether that checkbox is shown depends
        /// only on displayDoNotShowAgain.
        /// </summary>
        public bool DoNotShowAgain { get; set; }

        public CustomMessageBoxViewModel(UserPromptTexts promptTexts,
                                         MessageBoxButton buttons = MessageBoxButton.OK,
                                         MessageBoxResult? defaultResult = null,
                                         bool displayDoNotShowAgain = false)
        {
            Texts = promptTexts;

            Buttons = buttons;

            // The button sets map as follows: OK shows OK only, and OKCancel shows OK and Cancel.
            // YesNo shows Yes and No, and YesNoCancel shows Yes, No and Cancel. No is always
            // visible together with Yes because both belong to the same two sets.
            OkVisibility = BoolToVisibility(buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel);
            YesVisibility = BoolToVisibility(buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel);
            NoVisibility = YesVisibility;
            CancelVisibility = BoolToVisibility(buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel);
            DoNotShowAgainVisibility = BoolToVisibility(displayDoNotShowAgain);

            // When no default result is given, OK or Yes becomes the default, whichever is
            // visible. A null nullable never equals a value, so No and Cancel are default only
            // when asked for explicitly. Example: YesNoCancel with a null default gives
            // IsYesDefault only, while YesNoCancel with Cancel gives IsCancelDefault only.
            IsOkDefault = defaultResult.HasValue ? defaultResult == MessageBoxResult.OK : OkVisibility == Visibility.Visible;
            IsYesDefault = defaultResult.HasValue ? defaultResult == MessageBoxResult.Yes : YesVisibility == Visibility.Visible;
            IsNoDefault = defaultResult == MessageBoxResult.No;
            IsCancelDefault = defaultResult == MessageBoxResult.Cancel;

            // The commands close nothing themselves; they only hand the result to whoever
            // subscribed to ButtonClicked.
            OkCommand = new RelayCommand(_ => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK)));
            YesCommand = new RelayCommand(_ => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Yes)));
            NoCommand = new RelayCommand(_ => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.No)));
            CancelCommand = new RelayCommand(_ => ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel)));
        }

        /// <summary>
        /// Collapsed is used rather than Hidden, so buttons that are not shown take no layout
        /// space.
        /// </summary>
        private Visibility BoolToVisibility(bool value)
        {
            return value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
