/*
 * Builds export commands for a given document and hands every command it creates the same
 * exporter, prompt service and telemetry collector received at construction. Each call returns a
 * new command instance bound to the passed document, so separate documents get independent
 * commands.
 */
using EasyPDF.Interfaces;
using EasyPDF.ViewModel.Commands;
using Microsoft.Xaml.Behaviors.Core;
using System.Windows.Input;

namespace EasyPDF.ViewModel.Factories
{
  internal class ExportDocumentCommandFactory : IExportDocumentCommandFactory
  {
    #region private fields

    private readonly IDocumentExporter _documentExporter;
    private readonly IUserPromptService _userPromptService;
    private readonly ITelemetryDataCollector _telemetryDataCollector;

    #endregion private fields

    #region constructor

    public ExportDocumentCommandFactory(IDocumentExporter documentExporter,
                                        IUserPromptService userPromptService,
                                        ITelemetryDataCollector telemetryDataCollector)
    {
      _documentExporter = documentExporter;
      _userPromptService = userPromptService;
      _telemetryDataCollector = telemetryDataCollector;
    }

    #endregion constructor

    #region public functions

    public ICommand CreateCommand(IDocument document, bool withPassword)
    {
      // A true flag yields the password variant and false the plain export command; both get
      // identical arguments, so they differ only in their command type.
      if (withPassword)
        return new ExportDocumentWithPasswordCommand(document, _documentExporter, _userPromptService, _telemetryDataCollector);
      return new ExportDocumentCommand(document, _documentExporter, _userPromptService, _telemetryDataCollector);
    }

    #endregion public functions
  }
}
