/*
 * Exports a document to a PDF path picked in a save dialog, reports inaccessible sources or
 * failure as alerts, records telemetry on success and then asks whether to open the file. Execute
 * exports unprotected; subclasses call Export with withPassword true for a protected export.
 * CanExecuteChanged follows CommandManager.RequerySuggested.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AbLog.Commons.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Services.Telemetry;
using Microsoft.Win32;

namespace EasyPDF.ViewModel.Commands
{
    /// <summary>
    /// Exports the document given as command parameter into a PDF file chosen in a save dialog,
    /// then offers to open the written file.
    /// </summary>
    public class ExportDocumentCommand : ICommand
    {
        private readonly IDocumentExporter _documentExporter;
        private readonly IUserPromptService _userPromptService;
        private readonly ITelemetryDataCollector _telemetryDataCollector;
        private readonly AppSettings _appSettings;
        /// <summary>
        /// May be null; it is only used through a null-conditional call.
        /// </summary>
        private readonly IAbLog _log;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public ExportDocumentCommand(IDocumentExporter documentExporter, IUserPromptService userPromptService,
            ITelemetryDataCollector telemetryDataCollector, AppSettings appSettings, IAbLog logger)
        {
            _documentExporter = documentExporter;
            _userPromptService = userPromptService;
            _telemetryDataCollector = telemetryDataCollector;
            _appSettings = appSettings;
            _log = logger;
        }

        public bool CanExecute(object parameter)
        {
            // Enabled only for a document with at least one page; Execute casts the parameter to
            // IDocument directly.
            return parameter is IDocument document && document.Pages.Any();
        }

        public virtual void Execute(object parameter)
        {
            Export((IDocument)parameter, false);
        }

        /// <summary>
        /// Asks for the target file and exports; a protected export uses the document's Password.
        /// </summary>
        protected async void Export(IDocument document, bool withPassword)
        {
            var dialog = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                DefaultExt = ".pdf",
                FileName = Path.GetFileNameWithoutExtension(document.DisplayName)
            };
            // A cancelled dialog ends the export with no telemetry and no settings save.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            _log?.Info($"Exporting document {document.DisplayName} to {dialog.FileName}...");
            var result = _documentExporter.ExportPagesToFile(document, dialog.FileName, withPassword);

            // Inaccessible sources are checked before Success; they end the export with one alert
            // that lists each source on its own line.
            if (result?.InaccessibleSourceDocuments.Any() == true)
            {
                _userPromptService.ShowAlertFromResource(".ExportDocument.InaccessibleSources", null,
                    string.Join(Environment.NewLine, result.InaccessibleSourceDocuments));
                return;
            }

            // A null result also counts as failure.
            if (result?.Success != true)
            {
                _userPromptService.ShowAlertFromResource(".ExportDocument.UnknownError", null, document.DisplayName);
                return;
            }

            // Reached only after a successful export; the event name tells plain exports from
            // password exports.
            _telemetryDataCollector.RecordEvent(EventCategory.Document, withPassword ? "export.password" : "export", "sourceCount", result.SourceDocumentCount);

            // Only an explicit true opens the file; the lambdas hand the prompt the
            // ViewAfterExport and ViewAfterExportDSA settings.
            if (await _userPromptService.AskUserToConfirmFromResource(".ViewAfterExport", false,
                    () => _appSettings.ViewAfterExport, () => _appSettings.ViewAfterExportDSA) == true)
            {
                // The saved file, not document.File, which a password export leaves on its
                // unprotected copy.
                Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
            }
            // Saved after the prompt, whatever its answer.
            _appSettings.Save();
        }
    }
}
