/*
 * Drives the single-page preview: PreviewPage loads a document and page number, after which
 * navigation, rotation and size changes re-render the page through the renderer into RenderedPage.
 * Page numbers here are one-based, while page lists and renderer indices are zero-based, so each
 * lookup subtracts one. Signature content is built from the saved settings as a template, shown as
 * a preview image and cloned onto the current page on demand. Pages carrying such content cannot
 * be rotated, and evaluation builds send signature actions to a tip screen.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AlbeLix.Commands;
using AlbeLix.Models;
using AlbeLix.ViewModels;
using AbDefault;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using EasyPDF.Converters;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Model.Enums;
using EasyPDF.View.Views;
using EasyPDF.Services.Telemetry;
using Microsoft.Win32;
using static EasyPDF.Helpers.UserPromptServiceHelper;
using Image = System.Windows.Controls.Image;

namespace EasyPDF.ViewModel.ViewModels
{
	public class PagePreviewViewModel
		: BaseViewModel,
		  IPagePreviewer
	{
		private const int DefaultRenderWidth = 492;
		private const int DefaultRenderHeight = 695;

		/// <summary>
		/// Increase the window size to allow upscaling for a more native quality.
		/// </summary>
		private const double UpscaleFactor = 1.5;

		private readonly IPageRenderer _pageRenderer;
		private readonly IUserPromptService _userPromptService;
		private readonly ITelemetryDataCollector _telemetryDataCollector;
		private readonly IOperationValidator _operationValidator;
		private readonly SignatureContentViewModel.Factory _signatureContentFactory;
		private readonly AppSettings _appSettings;
		private readonly ILanguage _language;
		private readonly IAbLog _log;
		private readonly IValueConverter _featureSupportedToToolTipConverter;

		private int _renderWidth;
		private int _renderHeight;
		private int _currentPageNo;
		private int _lastPageNo;
		private BitmapSource _renderedPage;
		private IDocument _document;
		private IPage _page;
		private bool _isVisible;
		private object _currentSignaturePreview;
		/// <summary>
		/// Template built from the signature settings; AddSignature places clones of it, not this
		/// instance.
		/// </summary>
		private IAdditionalPageContent _nextSignatureContent;


		public IDocument Document
		{
			get { return _document; }
			private set { SetPropertyAndUpdateRenderedPage(ref _document, value); }
		}

		public IPage Page
		{
			get { return _page; }
			private set
			{
				// Rotation and the rotate state derive from the page, so both are re-announced
				// only when the page actually changes.
				if (SetProperty(ref _page, value))
				{
					InvokePropertyChanged(nameof(Rotation));
					UpdateCanRotate();
				}
			}
		}

		public int RenderWidth
		{
			get { return _renderWidth; }
			set { SetPropertyAndUpdateRenderedPage(ref _renderWidth, value); }
		}

		public int RenderHeight
		{
			get { return _renderHeight; }
			set { SetPropertyAndUpdateRenderedPage(ref _renderHeight, value); }
		}

		public BitmapSource RenderedPage
		{
			get { return _renderedPage; }
			private set { SetProperty(ref _renderedPage, value); }
		}

		public int Rotation
		{
			get { return Page?.Rotation ?? 0; }
			set
			{
				// The value is stored as value % 360, which keeps C#'s sign: 360 becomes 0, while
				// -90 stays -90. The change is applied only when the validator allows rotation, a
				// page is loaded and the result differs; the setter then re-renders, marks the
				// document modified and notifies.
				if (_operationValidator.IsOperationAllowed(Operation.RotatePage, _document)
					&& Page != null
					&& Page.Rotation != value % 360)
				{
					Page.Rotation = value % 360;
					UpdateRenderedPage();
					Document.MakeDirty();
					InvokePropertyChanged(nameof(Rotation));
				}
			}
		}

		public int CurrentPageNo
		{
			get { return _currentPageNo; }
			set
			{
				// The value is clamped into range first: with pages 1 to 10, a request for 0 gives
				// 1 and a request for 12 gives 10. Storing always re-renders and records a
				// navigation event.
				if (value < FirstPageNo)
					value = FirstPageNo;
				else if (value > LastPageNo)
					value = LastPageNo;

				SetPropertyAndUpdateRenderedPage(ref _currentPageNo, value);
				TrackNavigation();
			}
		}

		private int _firstPageNo = 1;

		public int FirstPageNo
		{
			get { return _firstPageNo; }
			private set { SetProperty(ref _firstPageNo, value); }
		}

		public int LastPageNo
		{
			get { return _lastPageNo; }
			private set { SetProperty(ref _lastPageNo, value); }
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set { SetProperty(ref _isVisible, value); }
		}

		/// <summary>
		/// The == false and != true comparisons make a missing document or page read as not
		/// rotatable.
		/// </summary>
		public bool CanRotatePage =>
			Document?.IsLocked == false
			&& Page?.AdditionalContent?.Any() != true
			&& Page?.SupportedPdfLibCapabilities.HasFlag(PdfLibCapabilities.RotatePages) == true;

		public bool CanAddSignature => CurrentSignaturePreview != null;

		public string RotateClockwiseTooltip => GetRotateTooltip("EasyPDF.PagePreview.RotateClockwise");

		public string RotateCounterClockwiseTooltip => GetRotateTooltip("EasyPDF.PagePreview.RotateCounterClockwise");

		public bool ShowProBadge { get; }

		public object CurrentSignaturePreview
		{
			get { return _currentSignaturePreview; }
			private set
			{
				if (SetProperty(ref _currentSignaturePreview, value))
					InvokePropertyChanged(nameof(CanAddSignature));
			}
		}


		public ICommand RotateClockwiseCommand { get; }

		public ICommand RotateCounterClockwiseCommand { get; }

		public ICommand FirstPageCommand { get; }

		public ICommand PreviousPageCommand { get; }

		public ICommand NextPageCommand { get; }

		public ICommand LastPageCommand { get; }

		public ICommand ClosePreviewCommand { get; }

		public ICommand SavePageCommand { get; }

		public ICommand ShowDefineSignatureViewCommand { get; }

		public ICommand AddSignatureCommand { get; }

		public ICommand RemoveSignatureCommand { get; }

		public PagePreviewViewModel(
			IPageRenderer pageRenderer,
			IUserPromptService userPromptService,
			ITelemetryDataCollector telemetryDataCollector,
			IOperationValidator operationValidator,
			SignatureContentViewModel.Factory signatureContentFactory,
			AppSettings appSettings,
			ILanguage language,
			AppInformation appInformation,
			IAbLog log)
		{
			_pageRenderer = pageRenderer;
			_userPromptService = userPromptService;
			_telemetryDataCollector = telemetryDataCollector;
			_operationValidator = operationValidator;
			_signatureContentFactory = signatureContentFactory;
			_appSettings = appSettings;
			_language = language;
			_log = log;

			_featureSupportedToToolTipConverter = new FeatureSupportedToTooltipConverter();

			_isVisible = false;

			ShowProBadge = appInformation.Purpose == Purpose.Evaluation;

			// set up commands
			RotateClockwiseCommand = new RelayCommand(o => Rotation += Constants.RotationStep, o => CanRotatePage);
			RotateCounterClockwiseCommand = new RelayCommand(o => Rotation -= Constants.RotationStep, o => CanRotatePage);
			// Navigation commands are enabled only while the move stays in range; the setter
			// clamps anyway.
			FirstPageCommand = new RelayCommand(o => CurrentPageNo = FirstPageNo, o => CurrentPageNo > FirstPageNo);
			PreviousPageCommand = new RelayCommand(o => CurrentPageNo--, o => CurrentPageNo > FirstPageNo);
			NextPageCommand = new RelayCommand(o => CurrentPageNo++, o => CurrentPageNo < LastPageNo);
			LastPageCommand = new RelayCommand(o => CurrentPageNo = LastPageNo, o => CurrentPageNo < LastPageNo);
			ClosePreviewCommand = new RelayCommand(_ => IsVisible = false);
			SavePageCommand = new RelayCommand(_ => SavePage());
			ShowDefineSignatureViewCommand = new RelayCommand(async _ => await ShowDefineSignatureView());
			// Signatures can only be added to an unrotated page of an unlocked document.
			AddSignatureCommand = new RelayCommand(_ => AddSignature(), _ => Rotation == 0 && Document?.IsLocked == false);
			RemoveSignatureCommand = new RelayCommandGeneric<IAdditionalPageContent>(RemoveSignature);
		}

		/// <inheritdoc />
		public void PreviewPage(IDocument document, int pageNo)
		{
			// pageNo is a zero-based index into document.Pages and is stored one-based.
			_telemetryDataCollector.RecordEvent(EventCategory.Page, "preview", "pageIndex", pageNo);

			FirstPageNo = 1;
			LastPageNo = document.Pages.Count;
			// The fields are assigned directly so the page renders once, after both document and
			// page number are set, and no navigation telemetry is recorded. The change
			// notifications are therefore raised by hand.
			_currentPageNo = pageNo + 1;

			_document = document;
			UpdateRenderedPage();
			InvokePropertyChanged(nameof(CurrentPageNo));
			InvokePropertyChanged(nameof(Document));

			// The signature template is built on the first preview only; later updates come
			// through the define-signature dialog.
			if (_nextSignatureContent == null)
			{
				UpdateSignatureThumbnail(_appSettings.SignatureSettings);
			}

			IsVisible = true;
		}

		private void SavePage()
		{
			// The suggested name joins the document name without its extension and the one-based
			// page number: "Report.pdf" on page 3 gives "Report_3".
			SaveFileDialog dialog = new SaveFileDialog
										{
											Filter = "Portable Network Graphics (*.png)|*.png" +
													 "|Graphics Interchange Format (*.gif)|*.gif" +
													 "|JPEG (*.jpg)|*.jpg" +
													 "|Tagged Image File Format (*.tiff)|*.tiff" +
													 "|Windows Bitmap (*.bmp)|*.bmp",
											FileName = $"{Path.GetFileNameWithoutExtension(Document.DisplayName)}_{CurrentPageNo}",
										};

			bool? result = dialog.ShowDialog();
			// A null dialog result is treated like cancel.
			if (result ?? false)
			{
				FileInfo file = new FileInfo(dialog.FileName);
				_log?.Info($@"Saving page {CurrentPageNo} from document {Document.DisplayName} as {file.Extension} image");
				// The exporter takes the zero-based index; a false result shows the generic export
				// alert.
				if (!ImageExporter.ExportPageToImage(_log, _pageRenderer, file, Document, CurrentPageNo - 1))
				{
					_userPromptService.ShowAlertFromResource(".ExportImage.UnknownError");
				}
			}
		}

		private void TrackNavigation()
		{
			// Passes the value 1 together with a function that counts the collected entries.
			_telemetryDataCollector.RecordEvent(EventCategory.Session, "navigatePreview", "sessionCount", 1d, list => list.Count());
		}

		private void SetPropertyAndUpdateRenderedPage<T>(ref T _storage, T value, [CallerMemberName] string propertyName = null)
		{
			// The result of SetProperty is ignored, so every assignment re-renders, changed or
			// not.
			SetProperty(ref _storage, value, propertyName);
			UpdateRenderedPage();
		}

		private void UpdateRenderedPage()
		{
			int renderWidth = RenderWidth != 0 ? RenderWidth : DefaultRenderWidth;
			int renderHeight = RenderHeight != 0 ? RenderHeight : DefaultRenderHeight;
			// Both limits get the larger side scaled by 1.5. With the defaults, 695 × 1.5 =
			// 1042.5, which Convert.ToUInt32 rounds to the even value 1042.
			uint upscaledMaximumDimension = Convert.ToUInt32(Math.Max(renderWidth, renderHeight) * UpscaleFactor);

			// Assigning Page also refreshes Rotation and the rotate state. The image comes from
			// the page's own source document and source index, which can differ from the previewed
			// document and position.
			Page = Document.Pages[CurrentPageNo - 1];
			IDocument sourceDoc = Page?.SourceDocument;
			uint pageIndex = Page?.SourceIndex ?? 0u;
			string filePath = sourceDoc?.File?.FullName;

			try
			{
				RenderedPage = sourceDoc != null
								   ? _pageRenderer.RenderPage(filePath, (int)pageIndex, upscaledMaximumDimension, upscaledMaximumDimension, Constants.DefaultRenderDPI, sourceDoc.Password)
								   : null;
			}
			catch (Exception e)
			{
				// The alert key depends on whether the file still exists, and the close command is
				// passed along with the path and error text.
				string promptResKey = File.Exists(filePath) ? ".PagePreview.UnknownError" : ".PagePreview.FileNotFound";
				_userPromptService.ShowAlertFromResource(
					promptResKey,
					() => ClosePreviewCommand.Execute(null),
					filePath,
					e.Message);
			}
		}

		private void UpdateSignatureThumbnail(SignatureSettings signatureSettings)
		{
			// Missing or invalid settings leave the current template and preview unchanged.
			if (signatureSettings == null || !signatureSettings.IsValid())
				return;

			try
			{
				_nextSignatureContent = _signatureContentFactory(signatureSettings);
				var source = new BitmapImage();
				source.BeginInit();
				// The content is rendered at 297 × 38 at the default DPI, and the returned stream
				// feeds the BitmapImage between BeginInit and EndInit.
				source.StreamSource = _nextSignatureContent.GetBitmapContent(297, 38, Constants.DefaultRenderDPI, Constants.DefaultRenderDPI);
				source.EndInit();
				CurrentSignaturePreview = new Image { Source = source };
			}
			catch (Exception e)
			{
				_log?.Error("Error loading signature image file.", e);
				// A null preview also turns CanAddSignature false.
				CurrentSignaturePreview = null;
			}
		}

		private async Task ShowDefineSignatureView()
		{
			if (ShowProBadge)
			{
				((App)Application.Current).ShowInternalTipScreen(true);
				return;
			}

			// Only OK reloads the template from settings; Cancel keeps the previous one.
			MessageBoxResult result = await AbMessageBox.ShowInternalAsync(new DefineSignatureView(), null, MessageBoxButton.OKCancel);
			if (result == MessageBoxResult.OK)
			{
				UpdateSignatureThumbnail(_appSettings.SignatureSettings);
			}
		}

		private void AddSignature()
		{
			if (ShowProBadge)
			{
				((App)Application.Current).ShowInternalTipScreen(true);
				return;
			}

			IAdditionalPageContent signature = (_nextSignatureContent as ICloneable)?.Clone() as IAdditionalPageContent;
			// The position is the page size minus the signature size minus 25 for Left and 15 for
			// Top, floored at 0. On a 210 × 297 mm page, an 80 × 10 signature gets Left 105 and
			// Top 272.
			signature.Left = Math.Max(0, Page.WidthMm - signature.Width - 25);
			signature.Top = Math.Max(0, Page.HeightMm - signature.Height - 15);
			double heightAspect = signature.Height / signature.Width;
			// A signature larger than the page is shrunk with its ratio kept: 80 × 10 on a 60 mm
			// wide page gets Left 0, Width 60 and Height 7.5.
			if (signature.Left + signature.Width > Page.WidthMm)
			{
				signature.Width = Page.WidthMm - signature.Left;
				signature.Height = signature.Width * heightAspect;
			}
			if (signature.Top + signature.Height > Page.HeightMm)
			{
				signature.Height = Page.HeightMm - signature.Top;
				signature.Width = signature.Height / heightAspect;
			}

			Page.AdditionalContent.Add(signature);
			Document.MakeDirty();
			// The page now has content, so rotation becomes unavailable and its tooltips change.
			UpdateCanRotate();
		}

		private void RemoveSignature(IAdditionalPageContent element)
		{
			Page.AdditionalContent.Remove(element);
			Document.MakeDirty();
			// Removing the last content makes the page rotatable again.
			UpdateCanRotate();
		}

		/// <summary>
		/// Both tooltips depend on the same checks as CanRotatePage, so all three are re-announced
		/// together.
		/// </summary>
		private void UpdateCanRotate()
		{
			InvokePropertyChanged(nameof(CanRotatePage));
			InvokePropertyChanged(nameof(RotateClockwiseTooltip));
			InvokePropertyChanged(nameof(RotateCounterClockwiseTooltip));
		}

		private string GetRotateTooltip(string featureResKey)
		{
			// The checks run in priority order: a locked document first, then content on the page,
			// and only then the converter, which turns CanRotatePage plus the feature key into
			// text.
			if (Document?.IsLocked == true)
				return _language.GetTranslation("EasyPDF.PagePreview.DocumentLocked");

			// although additional page content having its own way of rotation, show tooltip for unsupported rotation when rotating isn't possible, because of the additional page content
			if (Page?.AdditionalContent?.Any() == true)
				return _language.GetTranslation("EasyPDF.PagePreview.RotateWithSigNotSupported");

			return _featureSupportedToToolTipConverter.Convert(CanRotatePage, typeof(string), featureResKey, CultureInfo.CurrentCulture) as string;
		}
	}
}
