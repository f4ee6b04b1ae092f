/*
 * Contract for a workspace that holds several document pools, with commands that move a document
 * left or right.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace EasyPDF.Interfaces
{
    public interface IWorkspace
    {
        ObservableCollection<IDocumentPool> DocumentPools { get; }

        ICommand MoveDocumentLeftCommand { get; }
        ICommand MoveDocumentRightCommand { get; }
    }
}
