/*
 * Decides whether an operation may run; the base rule permits everything except importing a file
 * whose full path already belongs to an open document. For such a duplicate, an unloaded entry
 * that can be restored is restored, and any other duplicate triggers a user alert; the existing
 * document is then revealed if it supports that. Subclasses override the overload with the out
 * parameter, and the short overload forwards to it and discards abortBatch.
 */
using AbLog.Commons.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using System.Linq;

namespace EasyPDF.Services
{
    public class BaseOperationValidator : IOperationValidator
    {
        protected readonly IAbLog Log;

        protected IUserPromptService UserPromptService { get; }
        protected IAllDocumentsHost AllDocumentsHost { get; }

        public BaseOperationValidator(IUserPromptService userPromptService, IAllDocumentsHost allDocumentsHost, IAbLog logger)
        {
            UserPromptService = userPromptService;
            this.AllDocumentsHost = allDocumentsHost;
            Log = logger;
        }

        public bool IsOperationAllowed(Operation operation, object data = null)
        {
            return IsOperationAllowed(operation, out _, data);
        }

        public virtual bool IsOperationAllowed(Operation operation, out bool abortBatch, object data = null)
        {
            //BASE VALIDATOR allows all operations except import of dupes
            bool allowed = true;
            abortBatch = false;
            if (operation == Operation.ImportDocument)
            {
                Log?.Info("Validating import operation...");
                // For imports, data must be the file path as a string, because the cast throws on
                // any other type.
                string fileName = (string)data;
                IDocument doc = AllDocumentsHost.AllDocuments.FirstOrDefault(d=>d.File?.FullName == fileName);
                // A duplicate that gets restored still returns false, so the restore takes the
                // place of the import rather than running alongside it.
                allowed = doc == null;
                if(doc != null && doc.LoadState == DocumentLoadState.Unloaded && doc is IRestorableDocument restorable)
                {
                    Log?.Info("Restoring unloaded document...");
                    restorable.Restore(null);
                }
                else if (!allowed)
                {
                    UserPromptService.ShowAlertFromResource(".DuplicateImport", null, doc.DisplayName);
                }
                if (doc is IRevealable revealable)
                    revealable.Reveal();
            }

            return allowed;
        }
    }
}
