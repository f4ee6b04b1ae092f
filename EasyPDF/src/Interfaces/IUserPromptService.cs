/*
 * Contract for asking the user to confirm and for showing alerts. One confirm overload works
 * through its args object, while the other returns a Task with a nullable struct result.
 */
using EasyPDF.Model;
using System;
using System.Threading.Tasks;

namespace EasyPDF.Interfaces
{
    public interface IUserPromptService
    {
        void AskUserToConfirm<T>(UserPromptTexts promptTexts, UserPromptArgs<T> promptArgs);
        Task<T?> AskUserToConfirm<T>(UserPromptTexts promptTexts, UserConfirmationArgs<T> confirmationArgs) where T : struct;
        void ShowAlert(UserPromptTexts promptTexts, Action callback = null);
    }
}
