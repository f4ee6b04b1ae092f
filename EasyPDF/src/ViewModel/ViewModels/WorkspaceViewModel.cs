/*
 * Holds the ordered list of document pools and moves documents between them. It starts with one
 * pool and adds a second when a document is inserted at index 0 of the first pool while that pool
 * is the only one; the handler is attached to the first pool alone. A move shifts a document's
 * pool by an offset, wrapping around at both ends, by setting the document's DocumentPool and
 * recording a telemetry event.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using EasyPDF.Interfaces;
using EasyPDF.Services.Telemetry;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace EasyPDF.ViewModel.ViewModels
{
    public class WorkspaceViewModel : BaseViewModel, IWorkspace
    {
        private readonly Func<IDocumentPool> _documentPoolFactory;
        private readonly ITelemetryDataCollector _telemetryDataCollector;

        public ObservableCollection<IDocumentPool> DocumentPools { get; } = new ObservableCollection<IDocumentPool>();

        public ICommand MoveDocumentLeftCommand
        {
            get;
        }

        public ICommand MoveDocumentRightCommand
        {
            get;
        }

        public WorkspaceViewModel(Func<IDocumentPool> documentPoolFactory, ITelemetryDataCollector telemetryDataCollector)
        {
            _documentPoolFactory = documentPoolFactory;
            _telemetryDataCollector = telemetryDataCollector;
            MoveDocumentLeftCommand = new RelayCommandGeneric<IDocument>(
                (IDocument doc) => MoveDocumentToPool(doc, -1),
                (IDocument doc) => DocumentPools.IndexOf(doc.DocumentPool) > 0);
            MoveDocumentRightCommand = new RelayCommandGeneric<IDocument>(
                (IDocument doc) => MoveDocumentToPool(doc, 1),
                (IDocument doc) => DocumentPools.IndexOf(doc.DocumentPool) < DocumentPools.Count - 1);
            IDocumentPool docPool = _documentPoolFactory();
            DocumentPools.Add(docPool);
            docPool.Documents.CollectionChanged += Documents_CollectionChanged;
        }

        private void Documents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The first document added to an empty pool arrives at index 0. Once two pools exist,
            // the Count check stops further pools from being created.
            if (e.NewStartingIndex == 0 && DocumentPools.Count == 1 && e.Action == NotifyCollectionChangedAction.Add)
                DocumentPools.Add(_documentPoolFactory());
        }

        public IDocumentPool MoveDocumentToPool(IDocument document, int offset)
        {
            IDocumentPool sourcePool = document.DocumentPool;
            int documentPoolTargetIndex = DocumentPools.IndexOf(sourcePool) + offset;
            // Wrapping example with 2 pools: index 1 with offset +1 gives 2, past the last index,
            // so the target becomes 0; index 0 with offset -1 gives -1, so the target becomes 1.
            if (documentPoolTargetIndex > DocumentPools.Count - 1)
                documentPoolTargetIndex = 0;
            else if (documentPoolTargetIndex < 0)
                documentPoolTargetIndex = DocumentPools.Count - 1;
            IDocumentPool targetDocumentPool = DocumentPools[documentPoolTargetIndex];
            // Nothing is added to or removed from the pools' Documents collections here; the move
            // happens only through this property.
            document.DocumentPool = targetDocumentPool;

            // The collector is called without a null check, so it must be non-null for a move to
            // complete.
            _telemetryDataCollector.RecordEvent(EventCategory.Document, "moveToPool.menu", "offset", offset);

            return targetDocumentPool;
        }
    }
}
