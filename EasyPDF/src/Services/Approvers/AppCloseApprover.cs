/*
 * Decides whether closing the app needs confirmation. If any open document is modified, it lists
 * their names in a prompt and shuts the application down only if the user confirms.
 */
using EasyPDF.Interfaces;
using EasyPDF.Model;
using System.Linq;

namespace EasyPDF.Services.Approvers
{
    internal class AppCloseApprover
    {
        private readonly IUserPromptService _userPromptService;
        private readonly IAllDocumentsHost _allDocumentsHost;

        public AppCloseApprover(IUserPromptService userPromptService, IAllDocumentsHost allDocumentsHost)
        {
            _userPromptService = userPromptService;
            _allDocumentsHost = allDocumentsHost;
        }

        public bool ProcessCloseRequest()
        {
            // This is a deferred query, evaluated again when the names are joined for the prompt
            // text.
            var unsavedDocuments = _allDocumentsHost.AllDocuments.Where(doc => doc.IsModified);
            var hasUnsavedDocuments = unsavedDocuments.Any();

            if (hasUnsavedDocuments)
            {
                var promptTexts = UserPromptTexts.FromResources(
                    ".CloseApplication.Title",
                    ".CloseApplication.FilesHaveUnsavedChanges",
                    ".CloseAction.Caption", ".CancelAction.Caption",
                    args: string.Join("\n", unsavedDocuments.Select(doc => doc.DisplayName)));


                void CloseApplication()
                {
                    ((App)System.Windows.Application.Current).ShowInternalTipScreen(false);
                    System.Windows.Application.Current.Shutdown();
                }

                // Only a confirm callback is given, so denying or cancelling leaves the
                // application running.
                var promptArgs = new UserPromptArgs(CloseApplication);

                _userPromptService.AskUserToConfirm<object>(promptTexts, promptArgs);
            }

            // True means a prompt was shown and any shutdown happens later from its callback;
            // false means no document has unsaved changes.
            return hasUnsavedDocuments;
        }

    }
}
