/*
 * Gates operations for the limited edition: the base validator decides first, and only an
 * operation it allows is then checked against fixed limits here. Page rotation is always refused;
 * otherwise the open documents are counted against a total of three, one new document and two
 * imported ones. A refusal made here records a telemetry limitation event and opens a modal
 * limitation window owned by the main window, and the caller gets false with abortBatch set to
 * true.
 */
using System;
using System.Linq;
using System.Windows;

using AbLanguage;

using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Services.Telemetry;

using AbDefault.View;
using AbDefault.View.Controls.TipScreen;
using AbLog.Commons.Interfaces;

namespace EasyPDF.Services
{
    /// <summary>
    /// Business logic readonly validation for operations and functions that are only available for the paid full version.
    /// </summary>
    public class LiteVersionOperationValidator(
        IUserPromptService userPromptService,
        IAllDocumentsHost allDocumentsHost,
        ITelemetryDataCollector telemetryDataCollector,
        IAbLog? logger)
        : BaseOperationValidator(userPromptService, allDocumentsHost, logger)
    {
        /// <summary>
        /// Compared with the count of all open documents before the operation type is looked at; at
        /// three or more the refusal uses this limit and the maxDocsExceeded event.
        /// </summary>
        private const int TotalAllowedDocs = 3;
        private const int AllowedImportedDocs = 2;
        private const int AllowedNewDocs = 1;
        private readonly ITelemetryDataCollector _telemetryDataCollector = telemetryDataCollector;

        public override bool IsOperationAllowed(Operation operation, out bool abortBatch, object? data = null)
        {
            bool allowed = base.IsOperationAllowed(operation, out abortBatch, data);   //base may set abort to true
            if (allowed)
            {
                // Runs only after the base allowed the operation; the check may turn allowed to
                // false and abortBatch to true through its ref parameters, and it returns true
                // exactly when it refused.
                if (CheckLiteLimitationsExceeded(operation, ref allowed, ref abortBatch))
                {
                    var tipFuncLimitTab = new TipFunctionLimitationWindow(((App)Application.Current).GetInternalTipScreenParameter(), null)
                    {
                        Owner = Application.Current.MainWindow
                    };
                    // ShowDialog blocks until the user closes the window, so the refusal is
                    // returned only after that.
                    tipFuncLimitTab.ShowDialog();
                }
            }
            return allowed;
        }

        private bool CheckLiteLimitationsExceeded(Operation operation, ref bool allowed, ref bool abort)
        {
            string subConcern = "";

            if (operation == Operation.RotatePage)
            {
                subConcern = "pageRotation";
                allowed = false;
                abort = !allowed;
                // Rotation is refused without looking at document counts, and its event carries a
                // limit of 0.
                _telemetryDataCollector.RecordEvent(EventCategory.Limitation, subConcern, "limit", 0);
                return !allowed;
            }

            // Stays -1 only when no branch below matches; allowed then keeps its incoming value
            // and no event is recorded.
            int limit = -1;
            if (AllDocumentsHost.AllDocuments.Count >= TotalAllowedDocs)
            {
                allowed = false;
                abort = true;
                limit = TotalAllowedDocs;
                subConcern = "maxDocsExceeded";
            }
            else if (operation == Operation.AddNewDocument)
            {
                // New documents are those in the New load state; with one already open, 1 < 1 is
                // false, so adding another is refused.
                allowed = AllDocumentsHost.AllDocuments.Count(d => d.LoadState == DocumentLoadState.New) < AllowedNewDocs;
                abort = !allowed;
                limit = AllowedNewDocs;
                subConcern = "maxNewExceeded";
            }
            else if (operation == Operation.ImportDocument)
            {
                // Every document not in the New state counts as imported; with two such documents,
                // 2 < 2 is false, so a third import is refused.
                allowed = AllDocumentsHost.AllDocuments.Count(d => d.LoadState != DocumentLoadState.New) < AllowedImportedDocs;
                abort = !allowed;
                limit = AllowedImportedDocs;
                subConcern = "maxImportedExceeded";
            }

            if (!allowed)
            {
                _telemetryDataCollector.RecordEvent(EventCategory.Limitation, subConcern, "limit", limit);
            }
            return !allowed;
        }
    }
}
