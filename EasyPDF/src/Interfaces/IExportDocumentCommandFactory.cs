/*
 * Defines how callers obtain an export command for a document, choosing the password variant by
 * flag.
 */
using System.Windows.Input;

namespace EasyPDF.Interfaces
{
  public interface IExportDocumentCommandFactory
  {
    ICommand CreateCommand(IDocument document, bool withPassword);
  }
}
