/*
 * Base for page list items: holds the document a page came from, fixed at construction, and leaves
 * the caption to subclasses.
 */
using AlbeLix.ViewModels;
using EasyPDF.Interfaces;

namespace EasyPDF.ViewModel.ViewModels
{
	public abstract class PageItemViewModel : BaseViewModel
	{
		private readonly IDocument _sourceDocument;


		public abstract string Caption { get; }


		public IDocument SourceDocument => _sourceDocument;


		protected PageItemViewModel(IDocument sourceDocument)
		{
			_sourceDocument = sourceDocument;
		}
	}
}
