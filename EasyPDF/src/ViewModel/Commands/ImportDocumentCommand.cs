/*
 * Opens a multi-select file dialog and hands the picked paths to the document pool's
 * ImportDocuments.
 */
using System;
using System.Windows.Input;
using EasyPDF.ViewModel.ViewModels;
using Microsoft.Win32;

namespace EasyPDF.ViewModel.Commands
{
    /// <summary>
    /// Lets the user pick PDFs and images in an open-file dialog and imports them into the pool.
    /// </summary>
    public class ImportDocumentCommand : ICommand
    {
        private readonly DocumentPoolViewModel _documentPool;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public ImportDocumentCommand(DocumentPoolViewModel documentPool)
        {
            _documentPool = documentPool;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// ICommand.Execute returns void, so the import is awaited inside an async void method, and
        /// Execute returns to its caller at the first await.
        /// </summary>
        public async void Execute(object parameter)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "PDF and images|*.pdf;*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff",
                Multiselect = true
            };
            // Cancelling imports nothing; all selected files go in one call.
            if (dialog.ShowDialog() == true)
            {
                await _documentPool.ImportDocuments(dialog.FileNames);
            }
        }
    }
}
