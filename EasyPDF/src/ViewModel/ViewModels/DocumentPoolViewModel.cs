/*
 * Manages the pool of open documents. It creates blank documents, imports PDF and image files, and
 * serves as the drag-and-drop target for documents, pages and files from outside. ImportDocuments
 * loads each PDF on its own, turns all the images of a batch into one generated PDF, and can merge
 * the results into a single new document once the user agrees. Every new document goes through
 * AddDocument, which puts it into the host's shared AllDocuments list and sets its DocumentPool to
 * this pool; this class itself only reorders Documents. Password-protected PDFs pass through a
 * password dialog and are imported again from an unprotected copy.
 */
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.ViewModels;
using AbLanguage;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Model.Messages;
using EasyPDF.ViewModel.Commands;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AbGui.Controls.Dialogs.AbMessageBox;
using EasyPDF.View.Views;
using EasyPDF.Services.Telemetry;

namespace EasyPDF.ViewModel.ViewModels
{
    public sealed class DocumentPoolViewModel : BaseViewModel, IDocumentPool, IDropTarget
    {
        /// <summary>
        /// Shared list that receives every document this pool creates or imports.
        /// </summary>
        private readonly IAllDocumentsHost _allDocumentsHost;
        /// <summary>
        /// Called with a bool: ImportDocument passes its wasProtected flag, and every other caller
        /// passes false.
        /// </summary>
        private readonly DocumentFactory _documentFactory;
        private readonly IImageDocumentGenerator _imageDocumentGenerator;
        private readonly IDocumentLoader _documentLoader;
        private readonly IDocumentExporter _documentExporter;
        private readonly IOperationValidator _operationValidator;
        private readonly ITelemetryDataCollector _telemetryDataCollector;
        private readonly IUserPromptService _userPromptService;
        private readonly AppSettings _appSettings;
        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;

        private readonly ICommand _importDocumentCommand;
        private readonly ICommand _newDocumentCommand;

        public ICommand ImportDocumentCommand => _importDocumentCommand;

        public ICommand NewDocumentCommand => _newDocumentCommand;

        public ObservableCollection<IDocument> Documents { get; } = new ObservableCollection<IDocument>();

        public DocumentPoolViewModel(IAllDocumentsHost allDocumentsHost,
            DocumentFactory documentFactory,
            IImageDocumentGenerator imageDocumentGenerator,
            IDocumentLoader documentLoader,
            IDocumentExporter documentExporter,
            IOperationValidator operationValidator,
            ITelemetryDataCollector telemetryDataCollector,
            IUserPromptService userPromptService,
            AppSettings appSettings,
            IAbLog logger,
            IMessageHub messageHub)
        {
            _allDocumentsHost = allDocumentsHost;
            _documentFactory = documentFactory;
            _imageDocumentGenerator = imageDocumentGenerator;
            _documentLoader = documentLoader;
            _documentExporter = documentExporter;
            _operationValidator = operationValidator;
            _telemetryDataCollector = telemetryDataCollector;
            _userPromptService = userPromptService;
            _appSettings = appSettings;
            _log = logger;
            _messageHub = messageHub;
            // The out value is discarded, so the command does not report whether the validator
            // allowed the creation.
            _newDocumentCommand = new RelayCommand(_ => AddNewDocument(out var _));
            _importDocumentCommand = new ImportDocumentCommand(this);
        }

        /// <inheritdoc />
        public void DragOver(IDropInfo dropInfo)
        {
            // For a dragged document, there are three cases. Dropping it onto itself is refused.
            // On the pool area outside the list, which has no target collection, it may move only
            // if it comes from another pool. Inside the list it shows an insert marker for
            // reordering.
            if (dropInfo.Data is IDocument document)
            {
                if (document == dropInfo.TargetItem)
                {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }

                if (dropInfo.TargetCollection == null)
                {
                    dropInfo.Effects = document.DocumentPool != this ? DragDropEffects.Move : DragDropEffects.None;
                    return;
                }

                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
                return;
            }

            // Pages may only be dropped on empty pool area; HandlePageDrop then puts them into a
            // new document.
            if (DragDropHelper.GetDataAsEnumerable(dropInfo.Data, out IEnumerable<IPage> _)
                && dropInfo.TargetCollection == null)
            {
                dropInfo.Effects = DragDropEffects.Copy;
                return;
            }

            // One unsupported file rejects the whole file drop. An empty file list passes the
            // check, because Any finds no invalid name.
            if (dropInfo.Data is DataObject data && dropInfo.TargetCollection == null)
            {
                var fileNames = data.GetFileDropList().Cast<string>();
                dropInfo.Effects = !fileNames.Any(fileName => !ValidateFileName(fileName)) ? DragDropEffects.Copy : DragDropEffects.None;
                return;
            }

            // For unrecognized data, Effects is left unchanged and only a debug line is logged.
            _log?.Debug($"DocPool: Drag over: unknown {dropInfo.Data}");
        }

        /// <inheritdoc />
        public async void Drop(IDropInfo dropInfo)
        {
            _log?.Info("Handling drop event...");

            // The checks run in this order: documents, then any DataObject, then pages. Unlike
            // DragOver, a DataObject is treated as a file drop whatever the target collection is.
            if (dropInfo.Data is IDocument document)
            {
                HandleDocumentDrop(dropInfo, document);
                return;
            }

            if (dropInfo.Data is DataObject data)
            {
                await HandleFileDrop(data);
                return;
            }

            if (DragDropHelper.GetDataAsEnumerable(dropInfo.Data, out IEnumerable<IPage> pages)
                && dropInfo.TargetCollection == null)
            {
                await HandlePageDrop(dropInfo);
                return;
            }

            _log?.Debug(dropInfo);
            // Data none of the handlers above recognize goes to the drag-drop library's default
            // handler.
            GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler?.Drop(dropInfo);
        }

        /// <inheritdoc />
        public void DragEnter(IDropInfo dropInfo)
        {
            // Empty implementation required by IDropTarget
        }

        /// <inheritdoc />
        public void DragLeave(IDropInfo dropInfo)
        {
            // Empty implementation required by IDropTarget
        }

        /// <inheritdoc />
        public void DropHint(IDropHintInfo dropHintInfo)
        {
            // Empty implementation required by IDropTarget (Hint only visible on some DPI scaling settings)
        }

        internal async Task ImportDocuments(IEnumerable<string> fileNames)
        {
            // Auto-merge is offered for at least two PDFs, or for at least one PDF together with
            // at least one other file. Examples: two PDFs are offered the merge, and one PDF plus
            // three images are too, since the images become one document. A single PDF or images
            // alone are not. Because of the &&, the prompt appears only for such batches, and
            // merging needs a true answer.
            bool doAutoMerge = (fileNames.Count(fn => fn.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) >= 2
                               || (fileNames.Count() > fileNames.Count(fn => fn.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) && fileNames.Count(fn => fn.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) > 0))
                               && (await _userPromptService.AskUserToConfirmFromResource
                                       (".AutoMergeOnBatchImport",
                                        false,
                                        () => _appSettings.AutoMergeOnBatchImport,
                                        () => _appSettings.AutoMergeOnBatchImportDSA)
                                   == true);

            List<IDocument> docsToMerge = new List<IDocument>();
            List<string> imageFiles = new List<string>();
            foreach (var fn in fileNames)
            {
                // The extension check ignores case; every name not ending in .pdf is collected as
                // an image.
                if (fn.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    var (keepGoing, newDoc) = await ImportDocument(fn);
                    // An abort request from the validator ends the batch at once. Images are not
                    // processed and nothing is merged, but documents already added stay in the
                    // pool.
                    if (!keepGoing)
                    {
                        return;
                    }

                    // newDoc is null when the validator refused the file or loading failed. A
                    // password-protected file also yields null here, because it is imported later
                    // from the dialog and never joins the merge.
                    if (newDoc != null && doAutoMerge)
                    {
                        docsToMerge.Add(newDoc);
                    }
                }
                else
                {
                    imageFiles.Add(fn);
                }
            }

            if (imageFiles.Any())
            {
                // All images of the batch go into one generated document.
                // GenerateDocumentFromImages writes the new file path into tmpFile through the ref
                // argument.
                string tmpFile = null;
                var folderPath = ImportProxiesHelper.GetFolderPath();
                if (_imageDocumentGenerator.GenerateDocumentFromImages(imageFiles, folderPath, ref tmpFile))
                {
                    // Only the document is used here; the continue flag returned for the generated
                    // file is ignored.
                    var newDoc = (await ImportDocument(tmpFile)).document;
                    if (newDoc != null && doAutoMerge)
                    {
                        docsToMerge.Add(newDoc);
                    }
                }
            }

            // The merge waits until every import has finished, so a single prompt answer covers
            // the whole batch.
            if (doAutoMerge)
            {
                PerformAutoMerge(docsToMerge);
            }
        }

        /// <summary>
        /// Creates a fresh document and appends the pages of each source in list order, then closes
        /// that source and adds the merged document. Example: sources A with 3 pages and B with 2
        /// give one document with pages A1, A2, A3, B1, B2. An empty list creates nothing.
        /// </summary>
        private void PerformAutoMerge(IEnumerable<IDocument> docsToMerge)
        {
            if (!docsToMerge.Any())
            {
                return;
            }

            var mergedDoc = _documentFactory.Invoke(false);
            foreach (var doc in docsToMerge)
            {
                foreach (var page in doc.Pages)
                {
                    mergedDoc.Pages.Add(page);
                }

                doc.Close(false);
            }

            AddDocument(mergedDoc);
        }

        private void HandleDocumentDrop(IDropInfo dropInfo, IDocument document)
        {
            // Telemetry is recorded only when a document moves in from another pool, but ownership
            // is reassigned in every case.
            if (document.DocumentPool != this)
            {
                // Document dropped from another pool
                _telemetryDataCollector.RecordEvent(EventCategory.Document, "moveToPool.drop");
            }

            document.DocumentPool = this;
            if (dropInfo.TargetCollection != null)
            {
                _telemetryDataCollector.RecordEvent(EventCategory.Document, "reorder.drop");
                // InsertIndex counts positions while the dragged item is still in place, so a move
                // toward the end must subtract one. Example: with five documents, moving index 1
                // to insert index 4 becomes Move(1, 3), because removing item 1 shifts the later
                // items up by one.
                var oldIndex = Documents.IndexOf(document);
                var newIndex = dropInfo.InsertIndex;
                if (oldIndex < newIndex)
                {
                    newIndex -= 1;
                }

                Documents.Move(oldIndex, newIndex);
            }
        }

        private async Task HandleFileDrop(DataObject data)
        {
            var fileNames = data.GetFileDropList().Cast<string>();
            // The telemetry event records how many files were dropped, before the batch import
            // starts.
            _telemetryDataCollector.RecordEvent(EventCategory.Document, "import.drop", "documentCount", fileNames.Count());
            await ImportDocuments(fileNames);
        }

        private async Task HandlePageDrop(IDropInfo dropInfo)
        {
            // Thanks to short-circuiting, the document is created only after the user confirms and
            // the validator allows it. The same dropInfo is then passed to the new document, so
            // the dragged pages land there. If the user declines or creation is refused, nothing
            // happens.
            if ((await _userPromptService.AskUserToConfirmFromResource
                     (".CreateDocumentOnPoolDrop",
                      false,
                      () => _appSettings.CreateDocumentOnPoolDrop,
                      () => _appSettings.CreateDocumentOnPoolDropDSA)
                 == true) && AddNewDocument(out var newDocument) && newDocument is IDropTarget newDocumentAsDropTarget)
            {
                newDocumentAsDropTarget.Drop(dropInfo);
            }
        }

        /// <summary>
        /// Returns continueImport false only when the validator asks to abort the batch. The
        /// document is null when the file was refused, when loading failed, or when the password
        /// dialog takes over.
        /// </summary>
        private async Task<(bool continueImport, IDocument document)> ImportDocument(string fileName, bool wasProtected = false)
        {
            IDocument document = null;

            // abortBatch comes back as an out argument, so the return statement can read it even
            // when the operation is refused.
            if (_operationValidator.IsOperationAllowed(Operation.ImportDocument, out var abortBatch, fileName))
            {
                document = _documentFactory.Invoke(wasProtected);
                try
                {
                    document.LoadFromFile(_documentLoader, fileName);
                    // The auto-lock question is asked only while its flag is unset; afterwards the
                    // flag is set, saved and announced through SettingsChanged. The prompt's
                    // returned answer is discarded, and the lock state is read from
                    // AutoLockImportedDocuments on the next line.
                    if (!_appSettings.AutoLockImportedDocumentsDSA)
                    {
                        await _userPromptService.AskUserToConfirmFromResource
                            (".AutoLock", false, () => _appSettings.AutoLockImportedDocuments);
                        _appSettings.AutoLockImportedDocumentsDSA = true;
                        _appSettings.Save();
                        _messageHub.Publish(new SettingsChanged());
                    }

                    document.IsLocked = _appSettings.AutoLockImportedDocuments;
                    AddDocument(document);
                }
                catch (PdfLoadingException pdfLoadingException)
                {
                    // A password failure opens the dialog, which imports the file again on its
                    // own. This call therefore returns a null document and the batch carries on.
                    if (pdfLoadingException.IsPasswordException)
                    {
                        TryImportDocumentWithPassword(fileName);
                    }
                    else
                    {
                        // The created document is passed along so its pool reference can be
                        // cleared.
                        HandleImportDocumentException(pdfLoadingException, document, fileName,
                                                      ".ImportDocument.UnknownError");
                    }

                    document = null;
                }
                catch (Exception exception)
                {
                    HandleImportDocumentException(exception, document, fileName, ".ImportDocument.UnknownError");
                    document = null;
                }
            }

            // Example: if the validator refuses a file without asking to abort, the result is
            // (true, null) and the batch goes on with the next file.
            return (!abortBatch, document);
        }

        private void HandleImportDocumentException(Exception ex, IDocument doc, string fileName, string baseResource)
        {
            // HResult is formatted as lowercase hexadecimal for the log.
            _log?.Error($"Failed to import document. [HRESULT = 0x{ex.HResult:x}]", ex);
            if (doc != null)
            {
                // Clears the pool of a document that failed partway; the document may or may not
                // have been added yet.
                doc.DocumentPool = null;
            }

            _telemetryDataCollector.RecordExceptionEvent(ex, true);
            _userPromptService.ShowAlertFromResource
                (baseResource, null, Path.GetFileName(fileName), ex.Message);
        }

        /// <summary>
        /// Shows the password dialog. On OK with a non-empty password, it saves an unprotected copy
        /// to the import folder and imports that copy with wasProtected set. A wrong password calls
        /// this method again, so the dialog keeps coming back until the user cancels or leaves the
        /// password empty.
        /// </summary>
        private void TryImportDocumentWithPassword(string fileName)
        {
            var targetFolder = ImportProxiesHelper.GetFolderPath();

            // password dialog
            var viewModel = new PasswordInputViewModel(fileName);
            var passwordDialog = new PasswordInputView { DataContext = viewModel };
            AbMessageBox.ShowInternal(passwordDialog, null, ready: mbr =>
            {
                var password = viewModel.Password;
                if (mbr == MessageBoxResult.OK && !string.IsNullOrEmpty(viewModel.Password))
                {
                    ExportResult saveResult = null;
                    try
                    {
                        saveResult = _documentExporter.SaveUnprotectedDocument(fileName, password, targetFolder);
                    }
                    catch (PdfLoadingException pdfLoadingException)
                    {
                        if (pdfLoadingException.IsPasswordException)
                        {
                            TryImportDocumentWithPassword(fileName);
                        }
                        else
                        {
                            HandleImportDocumentException(pdfLoadingException, null, fileName,
                                                          ".ImportDocument.UnknownError");
                        }

                        return;
                    }

                    // The import is not awaited and its tuple is discarded, so an abort request
                    // has no effect here.
                    ImportDocument(saveResult.FilePath, true);
                }
            });
        }

        /// <summary>
        /// Returns true only when the validator allowed the creation and a document was added.
        /// </summary>
        private bool AddNewDocument(out IDocument newDocument)
        {
            newDocument = null;

            if (_operationValidator.IsOperationAllowed(Operation.AddNewDocument))
            {
                _telemetryDataCollector.RecordEvent(EventCategory.Document, "create", "sessionCount", 0, list => list.Count(), "");
                newDocument = _documentFactory.Invoke(false);
                _log?.Info("Adding blank document to pool...");
                AddDocument(newDocument);
            }

            return newDocument != null;
        }

        /// <summary>
        /// Adds the document to the shared list first, then sets its pool, then calls Reveal if the
        /// document supports it.
        /// </summary>
        private void AddDocument(IDocument doc)
        {
            _allDocumentsHost.AllDocuments.Add(doc);
            doc.DocumentPool = this;

            if (doc is IRevealable revealable)
            {
                revealable.Reveal();
            }
        }

        private static bool ValidateFileName(string fileName)
        {
            // Example: "scan.PNG" gives ".PNG", and "*.PNG;" matches the list regardless of case;
            // "notes.txt" gives "*.txt;", which is not in the list.
            var ext = Path.GetExtension(fileName);
            // The extension must match one whole "*.ext;" entry, so an empty extension (a folder or
            // a file without one) or a fragment such as ".jp" does not pass.
            return StringHelper.Contains(@"*.pdf;*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff;", "*" + ext + ";", StringComparison.OrdinalIgnoreCase);
        }
    }
}
