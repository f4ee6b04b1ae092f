/*
 * Declares shared document contracts: a factory delegate that creates an IDocument with a flag
 * defaulting to false, a four-state load enum, and a host exposing an observable collection of all
 * documents.
 */
using EasyPDF.Model;
using System.Windows;
using System.Windows.Threading;

namespace EasyPDF.Interfaces
{
    public delegate IDocument DocumentFactory(bool wasProtectedOnImport = false);
    public enum DocumentLoadState { New, Loaded, Unloaded, Closed }

    public interface IAllDocumentsHost
    {
        System.Collections.ObjectModel.ObservableCollection<IDocument> AllDocuments { get; }
    }
}
