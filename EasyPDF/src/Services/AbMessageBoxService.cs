/*
 * Shows user prompts and alerts through the AbMessageBox dialog and logs each title and message.
 * The callback overload returns at once and routes the button pressed to the OnConfirm, OnDeny or
 * OnCancel of its args. The async overload maps the answer to the args' confirm or deny value and
 * can skip the dialog when a stored do-not-show-again flag is set. It then writes the choice and
 * the flag back through the args' setting properties.
 */
using System.Threading.Tasks;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbLog.Commons.Interfaces;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.View.Controls;
using EasyPDF.ViewModel.ViewModels;
using JetBrains.Annotations;
using System.Windows;

namespace EasyPDF.Services
{
    internal class AbMessageBoxService : IUserPromptService
    {
        private readonly IAbLog _log;

        [UsedImplicitly]
        public AbMessageBoxService(IAbLog logger)
        {
            _log = logger;
        }

        public void AskUserToConfirm<T>(UserPromptTexts promptTexts, UserPromptArgs<T> promptArgs)
        {
            _log?.Info(string.Concat("[", promptTexts.Title, "]\n", promptTexts.Message));
            var buttons = promptArgs.AllowCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo;
            // Invoked by the dialog when it closes; OK and Yes both count as confirmation, and any
            // result other than the four listed runs no callback.
            void OkYesNoReady(MessageBoxResult mbr)
            {
                switch (mbr)
                {
                    case MessageBoxResult.Cancel:
                        _log?.Info("User prompt cancelled."); 
                        promptArgs.OnCancel?.Invoke(promptArgs.CallbackArg);
                        break;
                    case MessageBoxResult.OK:
                    case MessageBoxResult.Yes:
                        _log?.Info("User prompt confirmed."); 
                        promptArgs.OnConfirm?.Invoke(promptArgs.CallbackArg);
                        break;
                    case MessageBoxResult.No:
                        _log?.Info("User prompt denied."); 
                        promptArgs.OnDeny?.Invoke(promptArgs.CallbackArg);
                        break;
                }
            }

            var abMessageBox = new CustomMessageBoxControl(new CustomMessageBoxViewModel(promptTexts, buttons, null, false));
            // ShowInternal takes the result callback as its last argument; this method does not
            // wait, so the caller continues before the user answers.
            AbMessageBox.ShowInternal(abMessageBox, null, MessageBoxButton.OK, null, null, null, null, false, null, OkYesNoReady);
        }

        /// <summary>
        /// Returns null when the user cancels or closes the dialog, so callers must tell a null
        /// result apart from the deny value.
        /// </summary>
        public async Task<T?> AskUserToConfirm<T>(UserPromptTexts promptTexts, UserConfirmationArgs<T> confirmationArgs) where T : struct
        {
            if (confirmationArgs.DoNotShowAgainProp?.Get() == true)
            {
                // Skip dialog and return last user choice
                return confirmationArgs.SettingProp.Get();
            }

            _log?.Info(string.Concat("[", promptTexts.Title, "]\n", promptTexts.Message));
            var buttons = confirmationArgs.AllowCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo;
            // Preselects the button matching the stored setting: if it equals ConfirmValue, Yes is
            // the default, otherwise No; with no setting, no default is passed.
            var defaultResult = (confirmationArgs.SettingProp == null)
                ? (MessageBoxResult?) null
                : (confirmationArgs.SettingProp.Get().Equals(confirmationArgs.ConfirmValue)
                    ? MessageBoxResult.Yes
                    : MessageBoxResult.No);

            // The do-not-show-again checkbox is offered only when the args carry a property to
            // store it in.
            var customMessageBoxVm = new CustomMessageBoxViewModel(promptTexts, buttons, defaultResult, confirmationArgs.DoNotShowAgainProp != null);
            var abMessageBox = new CustomMessageBoxControl(customMessageBoxVm);
            var mbr = await AbMessageBox.ShowInternalAsync(abMessageBox);
            T? result;

            switch (mbr)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    _log?.Info("User prompt confirmed."); 
                    result = confirmationArgs.ConfirmValue;
                    break;
                
                case MessageBoxResult.No:
                    _log?.Info("User prompt denied."); 
                    result = confirmationArgs.DenyValue;
                    break;

                default:
                    _log?.Info("User prompt cancelled."); 
                    return default;
            }
            
            // Reached only on Yes, OK or No, so result holds a value here; a cancelled prompt
            // leaves both stored properties unchanged.
            confirmationArgs.SettingProp?.Set(result.Value);
            confirmationArgs.DoNotShowAgainProp?.Set(customMessageBoxVm.DoNotShowAgain);
            return result;
        }

        /// <summary>
        /// The callback runs whichever way the dialog is closed, since OkReady ignores the result.
        /// </summary>
        public void ShowAlert(UserPromptTexts promptTexts, System.Action callback = null)
        {
            _log?.Info(string.Concat("[", promptTexts.Title, "]\n", promptTexts.Message));
            void OkReady(MessageBoxResult mbr)
            {
                callback?.Invoke();
            }

            var abMessageBox = new CustomMessageBoxControl(new CustomMessageBoxViewModel(promptTexts, MessageBoxButton.OK, null, false));
            AbMessageBox.ShowInternal(abMessageBox, null, MessageBoxButton.OK, null, null, null, null, false, null, OkReady);
        }
    }
}
