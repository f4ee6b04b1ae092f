/*
 * Contracts for a document made of pages, with its owning pool, file, selection, load state and
 * modification state; restoring a document is a separate contract kept internal to the assembly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media;

namespace EasyPDF.Interfaces
{
    public interface IDocument
    {
        ObservableCollection<IPage> Pages { get; }
        IEnumerable<IPage> SelectedPages { get; }
        IDocumentPool DocumentPool { get; set; }
        string DisplayName { get; }
        Brush IdColor { get; }
        FileInfo File { get; }

        bool IsModified { get; }
        string Password { get; set; }
        DocumentLoadState LoadState { get; }
        bool WasProtectedOnImport { get; }

        bool IsLocked { get; set; }

        /// <summary>
        /// The loader is passed in on each call rather than held by the document.
        /// </summary>
        void LoadFromFile(IDocumentLoader documentLoader, string fileName, string password = "");
        void MakeDirty();
        /// <summary>
        /// force is a nullable bool, so callers can pass null as a third choice besides true and
        /// false; it defaults to false.
        /// </summary>
        void Close(bool? force = false);
    }

    internal interface IRestorableDocument
    {
        void Restore(IDocumentPool documentPool = null);
    }
}
