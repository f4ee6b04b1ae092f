/*
 * Extension methods on IUserPromptService that build UserPromptTexts, either from literal strings
 * or from resource keys, and forward them to ShowAlert or AskUserToConfirm. The resource forms
 * take either a single base key or separate title and message keys, and pass the extra args along.
 * The confirmation forms bundle allowCancel and the two accessor expressions into
 * UserConfirmationArgs, and all of them end in the generic AskUserToConfirm with bool.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EasyPDF.Interfaces;
using EasyPDF.Model;

namespace EasyPDF.Helpers
{
    public static class UserPromptServiceHelper
    {
        public static void ShowAlert(this IUserPromptService userPromptService, string title, string message, Action? callback = null)
        {
            userPromptService.ShowAlert(new UserPromptTexts(title, message), callback);
        }

        /// <summary>
        /// Because callback is optional and comes before the params array, args can only be given
        /// after supplying callback (null is accepted) or by naming the parameter.
        /// </summary>
        public static void ShowAlertFromResource(this IUserPromptService userPromptService, string baseResourceKey, Action? callback = null,
            params object[] args)
        {
            userPromptService.ShowAlert(UserPromptTexts.FromBaseResource(baseResourceKey, args: args), callback);
        }

        public static void ShowAlertFromResources(this IUserPromptService userPromptService, string titleResourceKey, string messageResourceKey,
            Action? callback = null, params object[] args)
        {
            userPromptService.ShowAlert(UserPromptTexts.FromResources(titleResourceKey, messageResourceKey, args: args), callback);
        }

        /// <summary>
        /// To pass args positionally, every optional parameter before it must be supplied first.
        /// </summary>
        public static Task<bool?> AskUserToConfirmFromResource(this IUserPromptService userPromptService, string baseResourceKey,
            bool allowCancel = false, Expression<Func<bool>>? settingAccessor = null, Expression<Func<bool>>? doNotShowAgainAccessor = null,
            params object[] args)
        {
            return userPromptService.AskUserToConfirm(
                UserPromptTexts.FromBaseResource(baseResourceKey, args: args),
                new UserConfirmationArgs(allowCancel, settingAccessor, doNotShowAgainAccessor));
        }

        public static Task<bool?> AskUserToConfirmFromResources(this IUserPromptService userPromptService, string titleResourceKey,
            string messageResourceKey, bool allowCancel = false, Expression<Func<bool>>? settingAccessor = null,
            Expression<Func<bool>>? doNotShowAgainAccessor = null, params object[] args)
        {
            return userPromptService.AskUserToConfirm(
                UserPromptTexts.FromResources(titleResourceKey, messageResourceKey, args: args),
                new UserConfirmationArgs(allowCancel, settingAccessor, doNotShowAgainAccessor));
        }

        /// <summary>
        /// Fixes the type argument to bool so callers do not have to write it.
        /// </summary>
        public static Task<bool?> AskUserToConfirm(this IUserPromptService userPromptService, UserPromptTexts promptTexts,
            UserConfirmationArgs confirmationArgs)
        {
            return userPromptService.AskUserToConfirm<bool>(promptTexts, confirmationArgs);
        }
    }
}
