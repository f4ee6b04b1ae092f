/*
 * Replaces the base Execute with a password dialog whose result decides, in its ready callback,
 * whether the base Export runs and how.
 */
using System.Windows;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbLog.Commons.Interfaces;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.View.Views;
using EasyPDF.ViewModel.ViewModels;

namespace EasyPDF.ViewModel.Commands
{
    /// <summary>
    /// Asks for a password in the password export dialog first: Yes exports protected with it, OK
    /// (the no-password button, shown with ShowWithoutPasswordButton) exports unprotected.
    /// </summary>
    public class ExportDocumentWithPasswordCommand : ExportDocumentCommand
    {
        public bool ShowWithoutPasswordButton { get; set; }

        public ExportDocumentWithPasswordCommand(IDocumentExporter documentExporter, IUserPromptService userPromptService,
            ITelemetryDataCollector telemetryDataCollector, AppSettings appSettings, IAbLog logger)
            : base(documentExporter, userPromptService, telemetryDataCollector, appSettings, logger)
        {
        }

        public override void Execute(object parameter)
        {
            var document = (IDocument)parameter;
            var viewModel = new PasswordExportViewModel(document, ShowWithoutPasswordButton);
            // Export runs only from this callback, after the dialog closes; any result other than
            // Yes or OK, such as Cancel, exports nothing.
            AbMessageBox.ShowInternal(new PasswordExportView { DataContext = viewModel }, null, ready: result =>
            {
                if (result == MessageBoxResult.Yes)
                {
                    // Set before Export, since a protected export takes the password from the
                    // document.
                    document.Password = viewModel.Password;
                    Export(document, true);
                }
                else if (result == MessageBoxResult.OK)
                {
                    // The document's Password is left untouched here.
                    Export(document, false);
                }
            });
        }
    }
}
