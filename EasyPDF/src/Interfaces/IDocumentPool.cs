/*
 * Contract for a bindable collection of documents, with commands to create a new document or
 * import one.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace EasyPDF.Interfaces
{
    public interface IDocumentPool
    {
        ObservableCollection<IDocument> Documents { get; }
        ICommand NewDocumentCommand { get; }
        ICommand ImportDocumentCommand { get; }
    }
}
