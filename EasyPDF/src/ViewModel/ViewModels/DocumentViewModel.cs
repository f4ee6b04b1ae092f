/*
 * View model for one PDF document in a WPF workspace. It owns the document's page list, its
 * selection, name editing, drag-and-drop of pages and whole documents, closing with prompts, and
 * export. LoadFromFile sets File and hands the document to a loader that fills Pages. Every change
 * to Pages marks the document modified and hooks the page's PropertyChanged, so IsSelected changes
 * reach OnPageClicked for Shift-range selection. Operations that change the selection run through
 * PerformSelectionChange, which blocks nesting and recomputes SelectedPages once at the end.
 * LoadState is derived from whether the document is in DocumentPool.Documents and in the shared
 * all-documents collection, and it is recomputed by UpdateLoadState after each change to either.
 */
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.ViewModel.Commands;
using EasyPDF.Services.Telemetry;
using GongSolutions.Wpf.DragDrop;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using IO = System.IO;

namespace EasyPDF.ViewModel.ViewModels
{
    /// <summary>
    /// Acts as a GongSolutions drop target through IDropTarget. Its load state is never stored
    /// directly; it is always recomputed from which collections currently contain this instance.
    /// </summary>
    public class DocumentViewModel : BaseViewModel, IDocument, IRevealable, IRestorableDocument, IDropTarget
    {
        #region [ Fields ]
        private readonly IPageDeletionManager _pageDeletionManager;
        private readonly IUserPromptService _userPromptService;
        private readonly ITelemetryDataCollector _telemetryDataCollector;
        private readonly IAbLog _log;
        /// <summary>
        /// The shared collection of every open or unloaded document, taken from the host. Removal
        /// from it is what makes a document Closed.
        /// </summary>
        private readonly ObservableCollection<IDocument> _allDocuments;
        /// <summary>
        /// True for any other document that holds a page whose SourceDocument is this one. Such a
        /// document blocks closing this one.
        /// </summary>
        private readonly Func<IDocument, bool> _documentInUsePredicate;
        private readonly ICommand _exportDocumentCommand;
        private string _displayName;
        private IO.FileInfo _file;
        private Brush _idColor;
        private bool _isModified;
        /// <summary>
        /// Set while PerformSelectionChange runs. While it is set, nested selection operations and
        /// UI selection notifications are ignored.
        /// </summary>
        private bool _selectionChanging;
        /// <summary>
        /// Set during a Shift-range selection so the IsSelected changes it makes do not re-enter
        /// OnPageClicked.
        /// </summary>
        private bool _processingPageClick;
        private IDocumentPool _documentPool;
        private IEnumerable<IPage> _selectedPages;
        private DocumentLoadState _loadState;
        private EventHandler _revelationRequestedEvent;
        /// <summary>
        /// Remembers a Reveal call made while nobody was subscribed, so the reveal can be replayed
        /// later.
        /// </summary>
        private bool _delayedRevelationRequested;
        /// <summary>
        /// Anchor of a Shift-click range. It is updated on every IsSelected change, with or without
        /// Shift.
        /// </summary>
        private IPage _lastClickedPage;
        private IPageRenderer _pageRenderer;
        private bool _isEditingName;
        private bool _isLocked;
        private bool _canToggleIsLocked = true;
        #endregion

        #region [ Events ]
        /// <summary>
        /// If Reveal was called before any view subscribed, the first non-null subscriber makes the
        /// event fire at once and clears the pending flag.
        /// </summary>
        public event EventHandler RevelationRequested
        {
            add
            {
                _revelationRequestedEvent += value;
                if (value != null && _delayedRevelationRequested)
                {
                    _revelationRequestedEvent(this, EventArgs.Empty);
                    _delayedRevelationRequested = false;
                }
            }
            remove
            {
                _revelationRequestedEvent -= value;
            }
        }
        #endregion

        #region [ Properties ]
        public ObservableCollection<IPage> Pages { get; } = new();
        public IDocumentPool DocumentPool
        {
            get
            {
                return _documentPool;
            }
            set
            {
                // Runs when the pool changes, or when the document is at or past Unloaded. The
                // second case lets Restore re-add the document to the same pool it already
                // references.
                if (value != _documentPool || LoadState >= DocumentLoadState.Unloaded)
                {
                    // Removes the document from the old pool only while it is still in it, which
                    // is the New or Loaded state.
                    if (_documentPool != null && LoadState < DocumentLoadState.Unloaded)
                    {
                        _documentPool.Documents.Remove(this);
                    }

                    _documentPool = value;

                    // The Contains check keeps the document from being listed twice in a pool.
                    if (_documentPool != null && !_documentPool.Documents.Contains(this))
                    {
                        _documentPool.Documents.Add(this);
                    }

                    UpdateLoadState();
                }
            }
        }
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                SetProperty(ref _displayName, value);
            }
        }
        public IO.FileInfo File
        {
            get
            {
                return _file;
            }
            private set
            {
                if (SetProperty(ref _file, value))
                {
                    _file = value;
                    // Loading a file replaces any generated or edited name with the file's name.
                    DisplayName = _file.Name;
                    UpdateLoadState();
                }
            }
        }
        public string DocType { get; private set; } = "PDF";
        public Brush IdColor
        {
            get
            {
                return _idColor;
            }
            set
            {
                SetProperty(ref _idColor, value);
            }
        }
        public string Password { get; set; }
        /// <summary>
        /// Set once at construction. ExportDocument checks this flag on each page's source document
        /// to decide whether to offer password export.
        /// </summary>
        public bool WasProtectedOnImport { get; }
        /// <summary>
        /// This is either a list snapshot of the UI's selection or a lazy query over Pages filtered
        /// by IsSelected. The query form re-evaluates on each enumeration.
        /// </summary>
        public IEnumerable<IPage> SelectedPages
        {
            get
            {
                return _selectedPages;
            }
            private set
            {
                SetProperty(ref _selectedPages, value);
            }
        }
        /// <summary>
        /// Changed only through MakeDirty. Any change to Pages sets it, and LoadFromFile clears it
        /// at the end.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return _isModified;
            }
        }
        /// <summary>
        /// A cached value. It changes only when UpdateLoadState stores the result of GetLoadState,
        /// which raises the change notification.
        /// </summary>
        public DocumentLoadState LoadState
        {
            get
            {
                return _loadState;
            }
        }
        public bool IsEditingName
        {
            get
            {
                return _isEditingName;
            }
            private set
            {
                SetProperty(ref _isEditingName, value);
            }
        }
        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                SetProperty(ref _isLocked, value);
            }
        }
        public bool CanToggleIsLocked
        {
            get
            {
                return _canToggleIsLocked;
            }
            private set
            {
                SetProperty(ref _canToggleIsLocked, value);
            }
        }
        public ICommand CloseDocumentCommand { get; }
        public ICommand RestoreDocumentCommand { get; }
        public ICommand DeletePagesCommand { get; }
        public ICommand UndeletePagesCommand { get; }
        public ICommand SelectAllPagesCommand { get; }
        public ICommand CopyPagesToDocumentCommand { get; }
        public ICommand OpenInDefaultViewerCommand { get; }
        public ICommand RevealCommand { get; }
        public ICommand ExportDocumentCommand { get; }
        public ICommand ExportDocumentWithPasswordCommand { get; }
        public ICommand ExportAsImageCommand { get; }
        public ICommand SelectionChangedCommand { get; }
        public ICommand StartEditingNameCommand { get; }
        public ICommand ConfirmEditedNameCommand { get; }
        public ICommand CancelEditedNameCommand { get; }
        public ICommand OnLoadedDocumentCommand { get; }
        #endregion

        #region [ Constructors ]
        public DocumentViewModel(
            IPageRenderer pageRenderer,
            IAllDocumentsHost docHost,
            INewDocumentNameProvider nameProvider,
            IColorProvider colorProvider,
            IPageDeletionManager pageDeletionManager,
            ExportDocumentCommand exportDocumentCommand,
            ExportDocumentWithPasswordCommand exportDocumentWithPasswordCommand,
            IUserPromptService userPromptService,
            ITelemetryDataCollector telemetryDataCollector,
            AbLanguage.Interface.ILanguage language,
            IAbLog logger,
            bool wasProtectedOnImport
            )
        {
            _pageRenderer = pageRenderer;
            _pageDeletionManager = pageDeletionManager;
            _userPromptService = userPromptService;
            _telemetryDataCollector = telemetryDataCollector;
            _log = logger;

            // A unique default name with a .pdf extension. The File setter replaces it when a file
            // is loaded.
            DisplayName = nameProvider.GetUniqueName("EasyPDF.NewDocumentBaseName", ".pdf");
            // The colour is chosen from the generated name, before any file name is known.
            IdColor = colorProvider.GetNextUniqueColor(DisplayName);
            WasProtectedOnImport = wasProtectedOnImport;

            // The parameter is the force flag. Close treats true as a close from the sidebar.
            CloseDocumentCommand = new RelayCommandGeneric<bool?>(
                b => Close(b)
                );
            // Restoring is only offered for unloaded documents; closed ones are excluded.
            RestoreDocumentCommand = new RelayCommandGeneric<IDocumentPool>(
                dp => Restore(dp),
                dp => LoadState == DocumentLoadState.Unloaded
                );
            DeletePagesCommand = new RelayCommand(
                DeleteSelectedPages,
                _ => !IsLocked
                );
            UndeletePagesCommand = new RelayCommand(
                UndeletePages,
                o => _pageDeletionManager?.HasEntries(this) ?? false
                );
            SelectAllPagesCommand = new RelayCommand(SelectAllPages);
            // The parameter is the target document, cast to DocumentViewModel. Copying a document
            // onto itself is disabled.
            CopyPagesToDocumentCommand = new RelayCommand(
                async (o) => await CopySelectedPagesToDocument(o),
                o => (DocumentViewModel)o != this
                );
            // A New document has no file, so it cannot be opened in an external viewer.
            OpenInDefaultViewerCommand = new RelayCommand(
                o => this.OpenInDefaultViewer(),
                o => LoadState != DocumentLoadState.New
                );
            RevealCommand = new RelayCommand(o =>
            {
                Reveal();
                _telemetryDataCollector.RecordEvent(EventCategory.Document, "navigate.sidebar");
            });
            SelectionChangedCommand = new RelayCommand(SelectionChanged);
            StartEditingNameCommand = new RelayCommand(
                StartEditingName,
                _ => !IsLocked
                );
            ConfirmEditedNameCommand = new RelayCommand(ConfirmEditedName);
            CancelEditedNameCommand = new RelayCommand(CancelEditedName);
            OnLoadedDocumentCommand = new RelayCommand(OnLoadedDocument);

            // The injected plain export command is kept private. ExportDocument decides between it
            // and the password export, which is exposed directly.
            _exportDocumentCommand = exportDocumentCommand;
            ExportDocumentCommand = new RelayCommand(ExportDocument);
            ExportAsImageCommand = new RelayCommand(ExportAsImage);
            ExportDocumentWithPasswordCommand = exportDocumentWithPasswordCommand;

            _documentInUsePredicate = (doc) => doc != this && doc.Pages.Any(p => p.SourceDocument == this);

            _isModified = false;
            _selectionChanging = false;
            _processingPageClick = false;
            // The reference to the host's collection is kept, so removals are seen by every
            // document sharing it.
            _allDocuments = docHost.AllDocuments;

            // Language changes trigger binding refreshes, and Pages changes are tracked for
            // dirtiness and selection from here on.
            language.LanguageChanged += OnLanguageChanged;
            Pages.CollectionChanged += OnPagesCollectionChanged;
        }
        #endregion

        #region [ Public Methods ]
        public void Reveal()
        {
            // When no view is listening yet, the request is stored and replayed by the event's add
            // accessor.
            if (_revelationRequestedEvent != null)
            {
                _revelationRequestedEvent(this, EventArgs.Empty);
            }
            else
            {
                _delayedRevelationRequested = true;
            }
        }
        public void LoadFromFile(IDocumentLoader documentLoader, string fileName, string password = "")
        {
            // A document that already has pages is treated as a reload. Reloads are logged
            // differently and skip import telemetry.
            bool reloading = Pages.Count > 0;

            if (reloading)
            {
                _log?.Info($"Reloading document from {fileName} (previously {File?.FullName ?? "n/a"})...");
            }
            else
            {
                _log?.Info($"Loading document {fileName}...");
            }

            // File is set before the loader runs, and the loader receives this document. Setting
            // File also renames the document and updates its state.
            File = new IO.FileInfo(fileName);
            var result = documentLoader.LoadPagesFromFile(this, password);

            _log?.Info($"Result.Success: {result.Success}");

            // Telemetry is recorded only for a first load that the loader handled itself and did
            // not defer to a proxy.
            if (!reloading && !result.DeferredToProxy)
            {
                _telemetryDataCollector?.RecordEvent(EventCategory.Document, $"load-v{result.PdfVersion}");
                // Records the page count under a key aggregated with Enumerable.Max, so the
                // largest import is kept.
                _telemetryDataCollector?.RecordEvent(EventCategory.Document, "import", "maxPageCount", Pages.Count, Enumerable.Max, "pageCount");
            }

            // Filling Pages during the load marked the document modified through
            // OnPagesCollectionChanged. A freshly loaded document starts clean, so the flag is
            // reset here.
            MakeDirty(false);
            UpdateLoadState();
        }
        public void MakeDirty()
        {
            MakeDirty(true);
        }
        public void Restore(IDocumentPool documentPool = null)
        {
            // Only Unloaded or Closed documents can be restored; calls in other states do nothing.
            if (LoadState >= DocumentLoadState.Unloaded)
            {
                _log?.Info($"Restoring document...");
                _telemetryDataCollector.RecordEvent(EventCategory.Document, "restore");

                if (documentPool == null)
                {
                    documentPool = DocumentPool;
                }

                // This goes through the DocumentPool setter, which re-adds the document even when
                // the pool is unchanged, because the state is at or past Unloaded.
                DocumentPool = documentPool;
                UpdateLoadState();
            }
        }
        #endregion

        #region [ Drag & Drop ]

        public void DragOver(IDropInfo dropInfo)
        {
            // Returning without setting Effects leaves the drop unaccepted while the document is
            // locked.
            if (IsLocked)
            {
                _log?.Debug("Document is locked - not accepting drops.");
                return;
            }

            // Ignores dropping an item onto itself, this document onto itself, and DataObject
            // payloads such as files from outside the application.
            if (!ReferenceEquals(dropInfo.Data, dropInfo.TargetItem) &&
                !ReferenceEquals(dropInfo.Data, this) &&
                dropInfo.Data is not DataObject)
            {
                // Dropping a multi-item drag onto one of its own items would have no sensible
                // insert point, so no feedback is given.
                if (dropInfo.Data is IEnumerable<object> dd && dd.Contains(dropInfo.TargetItem))
                {
                    _log?.Debug("dragging multiple items over one of them - not initiating drag");
                    return;
                }

                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                // Ctrl forces copy and Shift forces move. With neither key, a drag within the same
                // collection moves and a drag between collections copies.
                if (dropInfo.KeyStates.HasFlag(DragDropKeyStates.ControlKey))
                {
                    dropInfo.Effects = DragDropEffects.Copy;
                }
                else if (dropInfo.KeyStates.HasFlag(DragDropKeyStates.ShiftKey))
                {
                    dropInfo.Effects = DragDropEffects.Move;
                }
                else
                {
                    dropInfo.Effects = ReferenceEquals(dropInfo.DragInfo?.SourceCollection, dropInfo.TargetCollection) ?
                         DragDropEffects.Move : DragDropEffects.Copy;
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo == null || dropInfo.DragInfo == null)
            {
                return;
            }

            // The insert index is read before any handling, because later steps may change the
            // collections.
            int fromIndex = dropInfo.InsertIndex;
            IEnumerable<IPage> srcPages;

            _log?.Info("Handling drop event...");

            if (dropInfo.Data is DataObject)
            {
                HandleFileDrop(dropInfo);
                return;
            }

            // A whole dropped document contributes all of its pages.
            if (dropInfo.Data is IDocument doc)
            {
                srcPages = HandleDocumentDrop(dropInfo, doc);
            }
            else
            {
                // Any other payload must convert to a sequence of pages; otherwise the drop is
                // only logged.
                if (!DragDropHelper.GetDataAsEnumerable(dropInfo.Data, out srcPages))
                {
                    HandleUnknownDrop(dropInfo);
                    return;
                }

                _telemetryDataCollector.RecordEvent(EventCategory.Page, "copy.drop", "pageCount", srcPages.Count());
            }

            HandlePageDrop(dropInfo, srcPages, fromIndex);
        }

        private void HandleFileDrop(IDropInfo dropInfo)
        {
            _log?.Warn("Unsupported operation: Files dropped on Document.");
        }

        private IEnumerable<IPage> HandleDocumentDrop(IDropInfo dropInfo, IDocument doc)
        {
            // This is the source document's live page collection, not a copy.
            var srcPages = doc.Pages;

            _telemetryDataCollector.RecordEvent(EventCategory.Document, "copyPages.drop");

            // Don't allow moving a complete document onto another:
            dropInfo.Effects &= ~DragDropEffects.Move;

            // With Shift held, Effects was Move and is now None, so HandlePageDrop does nothing.
            // Otherwise the pages are copied.
            return srcPages;
        }

        private void HandleUnknownDrop(IDropInfo dropInfo)
        {
            _log?.Warn($"Document: No Drop support for {dropInfo.Data}!");
        }

        private void HandlePageDrop(IDropInfo dropInfo, IEnumerable<IPage> srcPages, int insertAt)
        {
            _log?.Info($"Dropping {srcPages.Count()} pages at index #{insertAt:000}...");

            // When the drag came from a document, pages are put into their order in that document.
            // A selection made in click order then lands in document order.
            var dragSource = ((FrameworkElement)dropInfo.DragInfo.VisualSource).DataContext;
            if (dragSource is IDocument dragSourceDocument)
            {
                srcPages = srcPages.OrderBy(p => dragSourceDocument.Pages.IndexOf(p));
            }

            PerformSelectionChange(async () =>
            {
                // A move within this document reorders existing entries. A move from elsewhere
                // inserts the same page instances without cloning. A copy clones each page through
                // InsertPage.
                if (dropInfo.Effects == DragDropEffects.Move)
                {
                    if (ReferenceEquals(dropInfo.DragInfo.SourceCollection, dropInfo.TargetCollection))
                    {
                        PerformPageReorder(srcPages, insertAt);
                    }
                    else
                    {
                        await PerformPageInsert(srcPages, insertAt);
                    }
                }
                else if (dropInfo.Effects == DragDropEffects.Copy)
                {
                    await PerformPageCopy(srcPages, insertAt);
                }
            }
            );
        }
        private void OnLoadedDocument(object obj)
        {
            // A newly created document, which has no file, opens straight into name editing once
            // its view has loaded.
            if (LoadState == DocumentLoadState.New)
            {
                StartEditingName(obj);
            }
        }
        private void StartEditingName(object obj)
        {
            IsEditingName = true;
            var tb = obj as System.Windows.Controls.TextBox;
            tb.SelectionStart = 0;
            // Selects the name without its extension. For "Doc1.pdf", the length 8 minus ".pdf"
            // (4) selects the first 4 characters, "Doc1".
            tb.SelectionLength = tb.Text.Length - IO.Path.GetExtension(tb.Text).Length;
            tb.Focus();
        }
        private void CancelEditedName(object obj)
        {
            var tb = (System.Windows.Controls.TextBox)obj;
            IsEditingName = false;
            // Puts the last confirmed name back into the text box, discarding the typed text.
            tb.Text = DisplayName;
        }
        private void ConfirmEditedName(object obj)
        {
            string newName = (string)obj;
            // An empty name is ignored and editing stays active.
            if (!String.IsNullOrEmpty(newName))
            {
                // A rename counts as a modification only when the name really changed and the
                // document has pages.
                if (newName != DisplayName && Pages.Count > 0) MakeDirty();
                IsEditingName = false;
                DisplayName = newName;
            }
        }
        private void PerformPageReorder(IEnumerable<IPage> srcPages, int insertAt)
        {
            _telemetryDataCollector.RecordEvent(EventCategory.Page, "reorder.drop", "pageCount", srcPages.Count());
            // Each page is moved to the same insertAt in reverse order, so the moved pages end up
            // in srcPages order. When a page sits before the target, removing it shifts later
            // indices left, so the target is decremented. Example: [A,B,C,D] moving [A,B] to 4: B
            // goes 1→3, giving [A,C,D,B]; then A goes 0→2, giving [C,D,A,B].
            foreach (var p in srcPages.Reverse())
            {

                int sourceAt = Pages.IndexOf(p);

                if (sourceAt < insertAt)
                {
                    insertAt--;
                }

                Pages.Move(sourceAt, insertAt);
            }
        }
        private async Task PerformPageInsert(IEnumerable<IPage> srcPages, int insertAt)
        {
            var srcPagesUnique = await CheckForDuplicatePages(srcPages, this);

            // An empty result means the user cancelled the duplicate prompt, or nothing was left
            // to insert.
            if (!srcPagesUnique.Any())
            {
                return;
            }

            _telemetryDataCollector.RecordEvent(EventCategory.Page, "move.drop", "pageCount", srcPagesUnique.Count());

            // Inserting in reverse at one fixed index leaves the pages in their original order.
            foreach (var p in srcPagesUnique.Reverse())
            {
                Pages.Insert(insertAt, p);
            }
        }
        private async Task PerformPageCopy(IEnumerable<IPage> srcPages, int insertAt)
        {
            var srcPagesUnique = await CheckForDuplicatePages(srcPages, this);
            // Each page is cloned and its selection set from settings. An empty result, including
            // a cancelled prompt, inserts nothing.
            foreach (var p in srcPagesUnique.Reverse())
            {
                InsertPage(insertAt, p);
            }
        }
        public void DragEnter(IDropInfo dropInfo)
        {
            _log?.Debug("Drag enter...");
        }
        public void DragLeave(IDropInfo dropInfo)
        {
            _log?.Debug("Drag leave...");
        }
        public void DropHint(IDropHintInfo dropHintInfo)
        {
            
        }
        #endregion

        #region [ Context Menu Actions ]

        private void OnLanguageChanged(LanguageMeta newLanguage)
        {
            // Re-raises change notifications so bindings on pages and the selection are refreshed
            // after a language switch.
            InvokePropertyChanged(nameof(Pages));
            InvokePropertyChanged(nameof(SelectedPages));
        }

        private void ExportDocument(object obj)
        {
            // If any page comes from a document that was password-protected on import, the
            // password export dialog is used instead of the plain export.
            if (!Pages.Any(p => p.SourceDocument.WasProtectedOnImport))
            {
                _exportDocumentCommand.Execute(obj);
            }
            else
            {
                var cmd = (ExportDocumentWithPasswordCommand)ExportDocumentWithPasswordCommand;
                // Shows the option to export without a password only for this call, and then
                // resets it.
                cmd.ShowWithoutPasswordButton = true;
                ExportDocumentWithPasswordCommand.Execute(obj);
                cmd.ShowWithoutPasswordButton = false;
            }
        }


        #endregion

        #region [ Close/Restore Impl ]
        public void Close(bool? force = false)
        {
            // Closing happens in two steps. A loaded, unmodified document is first only unloaded,
            // so it leaves the pool but stays listed. Closing it again, or closing a New one,
            // removes it entirely.
            _log?.Info($"Closing document...{(force == true ? " (sidebar)" : "")})");

            DocumentLoadState loadState = LoadState;
            CloseActions closeActions = CloseActions.None;

            // Documents in the New or Loaded state are still in the pool and must leave it.
            if (loadState < DocumentLoadState.Unloaded)
            {
                closeActions |= CloseActions.Unload;
            }

            if (force == true ||
                loadState == DocumentLoadState.New ||
                loadState == DocumentLoadState.Unloaded ||
                IsModified)
            {
                // A modified document that no other document depends on needs confirmation. One
                // that others depend on cannot close at all. A modified document that is in use
                // gets the in-use alert.
                if (IsModified && !IsInUse())
                {
                    HandleCloseModifiedFile(ca => PerformCloseActions(ca, force), ref closeActions);
                }
                else if (IsInUse())
                {
                    HandleCloseFileInUse(ref closeActions);
                }
                else
                {
                    closeActions |= CloseActions.Close;
                }
            }

            // When a prompt was shown, closeActions is None by now, so this call only refreshes
            // LoadState. The prompt's callback carries out the real actions.
            PerformCloseActions(closeActions, force);
        }

        private void PerformCloseActions(CloseActions ca, bool? force)
        {
            // Telemetry counts only pure unloads, not an unload combined with a close.
            if (ca == CloseActions.Unload)
            {
                _telemetryDataCollector.RecordEvent(EventCategory.Document, $"unload.{(force == true ? "sidebar" : "header")}");
            }

            if (ca.HasFlag(CloseActions.Unload))
            {
                DocumentPool.Documents.Remove(this);
            }

            if (ca.HasFlag(CloseActions.Close))
            {
                _allDocuments.Remove(this);
            }

            UpdateLoadState();
        }

        /// <summary>
        /// The renderer first lets go of the files it keeps open. The file is deleted only when no
        /// other process holds it. Otherwise the user is told and the document stays open. A
        /// document without a file just closes.
        /// </summary>
        private void PerformDeleteAction(CloseActions ca)
        {
            _pageRenderer.FreeResources();
            if (File == null || File.CanGetExclusiveHandle())
            {
                // Removing the document from both collections before deleting the file leaves it
                // Closed once UpdateLoadState runs.
                DocumentPool.Documents.Remove(this);
                _allDocuments.Remove(this);
                File?.Delete();
                UpdateLoadState();
            }
            else
            {
                _userPromptService.ShowAlertFromResource(".CantDeleteFileInUse", null, File.Name);
            }
        }

        private void HandleCloseModifiedFile(Action<CloseActions> performCloseActions, ref CloseActions closeActions)
        {
            // Added before the prompt is built, so the callback argument includes Close as well as
            // any Unload flag.
            closeActions |= CloseActions.Close;
            if (Pages.Count > 0)
            {
                // With pages, confirming closes the document and declining does nothing; no cancel
                // option is offered.
                _userPromptService.AskUserToConfirm<CloseActions>(UserPromptTexts.FromBaseResource(
                    ".CloseDocument.FileHasUnsavedChanges",
                    yesCaptionKey: ".CloseAction.Caption",
                    noCaptionKey: ".CancelAction.Caption",
                    args: DisplayName
                    ), new UserPromptArgs<CloseActions>(
                        onConfirm: performCloseActions,
                        onDeny: null,
                        allowCancel: false,
                        callbackArg: closeActions
                    ));
            }
            else
            {
                // Without pages, the user can delete the file, close without deleting, or cancel.
                _userPromptService.AskUserToConfirm<CloseActions>(UserPromptTexts.FromBaseResource(
                    ".CloseDocument.FileHasNoPages",
                    yesCaptionKey: ".DeleteAction.Caption",
                    noCaptionKey: ".CloseAction.Caption",
                    cancelCaptionKey: ".CancelAction.Caption",
                    args: DisplayName
                    ), new UserPromptArgs<CloseActions>(
                        onConfirm: PerformDeleteAction,
                        onDeny: performCloseActions,
                        allowCancel: true,
                        callbackArg: closeActions
                    ));
            }

            // The caller's flags are cleared because the prompt callback performs the actions. The
            // callback already holds the full value captured above.
            closeActions = CloseActions.None; // Will happen instead
        }

        private void HandleCloseFileInUse(ref CloseActions closeActions)
        {
            // Lists, one per line, the names of the other documents that still hold pages from
            // this one.
            string errorMsg = String.Join("\n", _allDocuments
                .Where(_documentInUsePredicate)
                .Select((doc) => doc.DisplayName));
            _userPromptService.ShowAlertFromResource(".CloseDocument.FileStillInUse", null, errorMsg);
            // Cancels every action, including the unload.
            closeActions = CloseActions.None;
        }

        #endregion

        #region [ Menu Action Impl ]

        private void PerformSelectionChange(Action action)
        {
            // A nested call is dropped completely; its action never runs.
            if (_selectionChanging)
            {
                _log?.Warn("Nested selection change operations!");
                return;
            }

            _selectionChanging = true;
            try
            {
                action();
            }
            finally
            {
                // The flag is cleared first so SelectionChanged(null) is not ignored.
                // SelectedPages is then rebuilt once from the pages' IsSelected flags.
                _selectionChanging = false;
                SelectionChanged(null);
            }
        }
        private void MakeDirty(bool value)
        {
            SetProperty(ref _isModified, value, nameof(IsModified));
        }
        private void AddPage(IPage page)
        {
            // Pages are cloned, so the target document gets independent page objects. The source
            // page's selection is also reset according to settings.
            IPage newPage = (IPage)(page as ICloneable).Clone();
            ApplyPageSelectionBehaviour(page, newPage);
            Pages.Add(newPage);
        }
        private void InsertPage(int index, IPage page)
        {
            IPage newPage = (IPage)(page as ICloneable).Clone();
            ApplyPageSelectionBehaviour(page, newPage);
            Pages.Insert(index, newPage);
        }
        private void ApplyPageSelectionBehaviour(IPage page, IPage pageCopy)
        {
            // Both the original page and its copy get their selection from application settings
            // after a drop or copy.
            page.IsSelected = App.Settings.SelectSourceAfterDrop;
            pageCopy.IsSelected = App.Settings.SelectTargetAfterDrop;
        }
        private bool IsInUse()
        {
            return _allDocuments.Any(_documentInUsePredicate);
        }
        private DocumentLoadState GetLoadState()
        {
            // In the pool without a file gives New; in the pool with a file gives Loaded; only in
            // the shared collection gives Unloaded; in neither gives Closed.
            if (DocumentPool?.Documents?.Contains(this) == true)
            {
                if (File == null) return DocumentLoadState.New;
                return DocumentLoadState.Loaded;
            }

            if (_allDocuments.Contains(this)) return DocumentLoadState.Unloaded;
            return DocumentLoadState.Closed;
        }
        private void UpdateLoadState()
        {
            SetProperty(ref _loadState, GetLoadState(), nameof(LoadState));
        }
        private void DeleteSelectedPages(object parameter)
        {
            // Deletion is delegated to the manager inside the selection guard, so SelectedPages is
            // recomputed once afterwards.
            PerformSelectionChange(() => _pageDeletionManager.DeleteSelectedPages(this));
        }
        private void UndeletePages(object obj)
        {
            PerformSelectionChange(() => _pageDeletionManager.UndeletePages(this));
        }
        private async Task CopySelectedPagesToDocument(object parameter)
        {
            var targetDocument = (DocumentViewModel)parameter;
            // Duplicates are checked against the target document, not this one.
            var srcPages = await CheckForDuplicatePages(SelectedPages, targetDocument);

            if (!srcPages.Any())
            {
                return; // Cancelled by user
            }

            _log?.Info($"Copying selected pages to document...");
            _telemetryDataCollector.RecordEvent(EventCategory.Page, "copy.menu", "pageCount", srcPages.Count());

            // Pages are appended to the target in their order in this document, whatever order the
            // selection has.
            var sortedSelectedPages = srcPages.OrderBy(p => Pages.IndexOf(p));
            
            PerformSelectionChange(() =>
                {
                    foreach (var srcPage in sortedSelectedPages)
                    {
                        // AddPage clones each page and appends it. The target's own collection
                        // handler then marks the target modified.
                        targetDocument.AddPage(srcPage);
                    }
                }
            );
        }
        private async Task<IEnumerable<IPage>> CheckForDuplicatePages(IEnumerable<IPage> sourcePages, IDocument targetDocument)
        {
            Func<IPage, bool> filterPredicate = p => true;

            // The prompt appears only when some target page shares a source with some incoming
            // page.
            if (targetDocument.Pages.Any(targetPage => sourcePages.Any(sourcePage => targetPage.IsSameSource(sourcePage))))
            {
                var userResult = await _userPromptService.AskUserToConfirm<bool>(
                    UserPromptTexts.FromBaseResource(
                        ".SkipDupesOnCopy",
                        yesCaptionKey: ".SkipDupesOnCopy.SkipDupes.Caption",
                        noCaptionKey: ".SkipDupesOnCopy.AddAll.Caption"),
                    new UserConfirmationArgs(true, (Accessor<bool>)null, null, true, false));

                // A null answer means cancel, true means skip duplicates, and false keeps all
                // pages. Example: the target holds page 1 of file X and the incoming pages are
                // pages 1 and 2 of X. Skipping returns only page 2.
                if (userResult == null)
                {
                    return Enumerable.Empty<IPage>(); // Cancelled by user
                }
                else if (userResult == true)
                {
                    filterPredicate = p => !targetDocument.Pages.Any(targetPage => p.IsSameSource(targetPage));
                }
            }

            // The result is a lazy filter. It is evaluated against the target's pages whenever it
            // is enumerated.
            return sourcePages.Where(filterPredicate);
        }
        private void SelectionChanged(object obj)
        {
            if (_selectionChanging)
            {
                _log?.Debug("Selection already changing.");
                return;
            }

            _log?.Debug("Selection changed.");

            // A parameter from the UI gives a snapshot of its selected items. A null parameter
            // rebuilds the selection from the pages' IsSelected flags.
            if (obj is IEnumerable selection)
            {
                SelectedPages = selection.Cast<IPage>().ToList();
            }
            else
            {
                SelectedPages = Pages.Where(p => p.IsSelected);
            }
        }
        private void OnPagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handlers are detached from removed pages and attached to added ones, so only pages
            // currently in the document report selection changes.
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    if (oldItem is INotifyPropertyChanged notifyPropertyChanged)
                    {
                        notifyPropertyChanged.PropertyChanged -= OnPagePropertyChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    if (newItem is INotifyPropertyChanged notifyPropertyChanged)
                    {
                        notifyPropertyChanged.PropertyChanged += OnPagePropertyChanged;
                    }
                }
            }

            // Any add, remove, move or replace marks the document modified.
            MakeDirty();
        }
        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires for selecting and for deselecting, so both update the Shift-click anchor.
            if (e.PropertyName.Equals(nameof(IPage.IsSelected)))
            {
                OnPageClicked(sender as IPage);
            }
        }
        /// <summary>
        /// Setting IsSelected inside this method raises OnPagePropertyChanged again, and
        /// _processingPageClick stops that from recursing. A range is selected only when Shift is
        /// held and a different page of this document was clicked before.
        /// </summary>
        private void OnPageClicked(IPage page)
        {
            if (_processingPageClick)
            {
                return;
            }

            // The anchor moves even without Shift, so the next Shift-click extends the range from
            // this page.
            var previousClickedPage = _lastClickedPage;
            _lastClickedPage = page;

            if (!Keyboard.IsKeyDown(Key.LeftShift) &&
                !Keyboard.IsKeyDown(Key.RightShift))
            {
                return;
            }

            // No range is selected when there is no anchor, when the anchor is the same page, or
            // when the anchor is no longer in this document.
            if (previousClickedPage == null || previousClickedPage == _lastClickedPage || !Pages.Contains(previousClickedPage))
            {
                return;
            }

            _processingPageClick = true;
            
            try
            {
                int lastClickedPageIndex = Pages.IndexOf(_lastClickedPage);
                int previousClickedPageIndex = Pages.IndexOf(previousClickedPage);
                _log?.Info($"Multi-selecting pages: {previousClickedPageIndex} to {lastClickedPageIndex}");

                // The loop walks from the anchor toward the clicked page in either direction.
                // Example: anchor 2, clicked 5 selects 2, 3 and 4 in the loop, then 5, and
                // pageCount ends at 4.
                int loopOffset = previousClickedPageIndex < lastClickedPageIndex ? 1 : -1;
                int pageCount = 1;

                PerformSelectionChange(
                    () =>
                    {
                        for (int i = previousClickedPageIndex; i != lastClickedPageIndex; i += loopOffset, pageCount++)
                        {
                            Pages[i].IsSelected = true;
                        }
                        _lastClickedPage.IsSelected = true;
                    }
                );

                _telemetryDataCollector.RecordEvent(EventCategory.Document, "selectPages.shiftClick", "pageCount", pageCount);

            }
            finally
            {
                _processingPageClick = false;
            }
        }
        private void SelectAllPages(object parameter)
        {
            // A null parameter or "true" in any case selects all pages; any other value deselects.
            bool isSelected = parameter?.ToString().Equals("true", StringComparison.OrdinalIgnoreCase) ?? true;
            _telemetryDataCollector.RecordEvent(EventCategory.Document, $"{(isSelected ? "" : "de")}selectAllPages.menu");

            // Deselecting touches only the pages currently in SelectedPages.
            var pages = isSelected ? Pages : SelectedPages;
            PerformSelectionChange(
                () =>
                {
                    foreach (var p in pages)
                    {
                        p.IsSelected = isSelected;
                    }
                }
            );
        }
        private void ExportAsImage(object obj)
        {
            var doc = obj as IDocument;
            VistaFolderBrowserDialog folderDlg = new();
            var folderDlgResult = folderDlg.ShowDialog();

            if (folderDlgResult == true)
            {
                // The parameter is the document to export, which can differ from this one.
                int totalPageCount = doc.Pages.Count();

                for (int pageNo = 1; pageNo <= totalPageCount; pageNo++)
                {
                    // Files are named after the document's name without its extension, with a
                    // 1-based three-digit page number. For "Report.pdf", page 1 becomes
                    // Report_001.png in the chosen folder.
                    var pageDestFile = new IO.FileInfo(string.Format(
                        "{0}\\{1}_{2:D3}.png",
                        folderDlg.SelectedPath,
                        IO.Path.GetFileNameWithoutExtension(doc.DisplayName),
                        pageNo));

                    _log?.Info($"Saving page {pageNo} from document {doc.DisplayName} as {pageDestFile.Extension} image");
                    // The exporter takes a zero-based page index. A failure shows an alert and the
                    // loop goes on with the next page.
                    if (!ImageExporter.ExportPageToImage(_log, _pageRenderer, pageDestFile, doc, pageNo - 1))
                    {
                        _userPromptService.ShowAlertFromResource(".ExportImage.UnknownError");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Flags are combined. A new document closed directly gets Unload | Close, so it leaves the
        /// pool and the shared collection.
        /// </summary>
        [Flags]
        private enum CloseActions
        {
            None = 0,
            Unload = 1,
            Close = 2,
        }
    }
}
