/*
 * Represents one document page in the page list and implements IPage for the previewer. It keeps
 * the page's source document and zero-based source index, renders a small thumbnail lazily and
 * again after rotation, keeps a translated caption current on language changes, and forwards
 * preview requests to the shared previewer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AlbeLix.Commands;
using AbDefault;
using AbLanguage.Model;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Model.Enums;

namespace EasyPDF.ViewModel.ViewModels
{
	public class PageViewModel
		: PageItemViewModel,
		  IPage,
		  ICloneable
	{
		private readonly IPageRenderer _pageRenderer;
		private readonly IPagePreviewer _pagePreviewer;
		private BitmapSource _thumbnail;
		private bool _isSelected;
		private string _caption;
		private int _rotation;


		public uint SourceIndex { get; }

		public BitmapSource Thumbnail
		{
			get
			{
				// The thumbnail is rendered on first read at 128 × 128 and 9 DPI; rendering the
				// source document's last page also frees the renderer's resources.
				if (_thumbnail == null)
				{
					_thumbnail = _pageRenderer.RenderPage(SourceDocument?.File?.FullName, (int)SourceIndex, 128, 128, 9, SourceDocument?.Password);
					if (SourceIndex >= SourceDocument.Pages.Count - 1)
						_pageRenderer.FreeResources();
				}
				return _thumbnail;
			}
		}

		public PdfLibCapabilities SupportedPdfLibCapabilities { get; }

		public ICollection<IAdditionalPageContent> AdditionalContent { get; } = new ObservableCollection<IAdditionalPageContent>();

		public int Rotation
		{
			get { return _rotation; }
			set
			{
				// When the rounded value differs, the cached thumbnail is dropped and
				// re-announced, so the next read renders the rotated page.
				if (SetProperty(ref _rotation, MathHelper.RoundToStep(value, Constants.RotationStep)))
				{
					_thumbnail = null;
					InvokePropertyChanged(nameof(Thumbnail));
				}
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		public double WidthMm { get; }

		public double HeightMm { get; }

		public override string Caption => _caption;

		public ICommand ShowPagePreviewCommand { get; }

		public PageViewModel(
			IDocument sourceDocument,
			uint pageNo,
			double widthMm,
			double heightMm,
			PdfLibCapabilities pdfLibCapabilities,
			IPageRenderer pageRenderer,
			IPagePreviewer pagePreviewer)
			: base(sourceDocument)
		{
			SourceIndex = pageNo;
			WidthMm = widthMm;
			HeightMm = heightMm;
			SupportedPdfLibCapabilities = pdfLibCapabilities;

			_pageRenderer = pageRenderer;
			_pagePreviewer = pagePreviewer;

			ShowPagePreviewCommand = new RelayCommand(ShowPagePreview);

			AbstractApplication.Language.LanguageChanged += UpdateLanguage;
			UpdateLanguage(null);
		}

		/// <inheritdoc />
		public object Clone()
		{
			// Shallow copy, so the clone keeps the same SourceIndex and SourceDocument and
			// IsSameSource stays true. The clone starts without the original's subscribers, so only
			// the document that holds it reacts to its changes.
			var clone = (PageViewModel)MemberwiseClone();
			// MemberwiseClone also leaves the clone sharing the original's AdditionalContent
			// collection and cached thumbnail.
			clone.ClearPropertyChangedSubscribers();
			return clone;
		}

		/// <inheritdoc />
		public bool IsSameSource(IPage page)
		{
			return page.SourceIndex == SourceIndex &&
				   ReferenceEquals(page.SourceDocument, SourceDocument);
		}

		private void ShowPagePreview(object parameters)
		{
			// The parameter must be an object array holding the document and the page; IndexOf
			// yields the zero-based position PreviewPage expects.
			object[] param = (object[])parameters;
			IDocument doc = (IDocument)param[0];
			IPage page = (IPage)param[1];
			int pageNo = doc.Pages.IndexOf(page);
			_pagePreviewer.PreviewPage(doc, pageNo);
		}

		private void UpdateLanguage(LanguageMeta newLanguage)
		{
			// Shows the one-based number, so source index 0 displays as 1.
			string caption = string.Format(AbstractApplication.Language.GetTranslation("EasyPDF.PageNo.Format"), SourceIndex + 1);
			SetProperty(ref _caption, caption, nameof(Caption));
		}
	}
}
