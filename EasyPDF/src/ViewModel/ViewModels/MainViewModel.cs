/*
 * Backs the main view. It exposes the shared document collection from the host, plus an optional
 * injected control that is shown when the advertisement feature is on, and a command that opens a
 * purchase dialog. The constructor also hooks the application's dispatcher exception event, so
 * exceptions reported there are logged and sent to telemetry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AbDefault;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbLog.Commons.Interfaces;
using EasyPDF.Interfaces;
using EasyPDF.View.Views;
using EasyPDF.Services.Telemetry;

namespace EasyPDF.ViewModel.ViewModels
{
	public class MainViewModel : BaseViewModel
	{
		private readonly IAllDocumentsHost _allDocumentsHost;
		private readonly IAbLog _log;
		private readonly ITelemetryDataCollector _telemetryDataCollector;


		public System.Collections.ObjectModel.ObservableCollection<IDocument> AllDocuments
		{
			get { return _allDocumentsHost.AllDocuments; }
		}

		public ICommand ShowBuyScreenCommand { get; }

		/// <summary>
		/// Null when the injected object is not a WPF Control, because it is cast with as.
		/// </summary>
		public Control InjectedContent { get; }

		public bool ShowInjectedContent { get; }


		public MainViewModel(IAllDocumentsHost allDocumentsHost, IInjectedContentControl injectedContent, IAbLog logger, ITelemetryDataCollector telemetryDataCollector)
		{
			ShowBuyScreenCommand = new RelayCommand(ShowBuyScreen);
			InjectedContent = injectedContent as Control;
			ShowInjectedContent = AbstractApplication.AppInformation.Features.Advertisements;
			_allDocumentsHost = allDocumentsHost;
			_log = logger;
			_telemetryDataCollector = telemetryDataCollector;

			Application.Current.DispatcherUnhandledException += OnAppUnhandledException;
		}

		/// <summary>
		/// The concatenation gives either "Handled exception!" or "Unhandled exception!". e.Handled
		/// is only read here, so this handler does not change whether the exception counts as
		/// handled.
		/// </summary>
		private void OnAppUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// log exception
			_log?.Error((e.Handled ? "H" : "Unh") + "andled exception!", e.Exception);
			// send to telemetry
			_telemetryDataCollector?.RecordExceptionEvent(e.Exception, e.Handled);
		}

		/// <summary>
		/// The command parameter must be an IBuyScreen and becomes the dialog's data context. Its
		/// ProductTelemetryName prefixes both event names: a name "Pro" gives "Pro_banner_clicked"
		/// and, after an OK click, "Pro_buy_button_clicked".
		/// </summary>
		private void ShowBuyScreen(object parameter)
		{
			var view = new BuyScreenView();
			var buyScreen = (IBuyScreen)parameter;

			view.DataContext = buyScreen;

			// record telemetry event
			_telemetryDataCollector.RecordEvent(EventCategory.Advertisement, $"{buyScreen.ProductTelemetryName}_banner_clicked");

			// record telemetry event on button clicked
			if (buyScreen is IAbMessageBoxResultCommand resultCommand)
			{
				// ReSharper disable once ParameterHidesMember
				resultCommand.ButtonClicked += (s, args) =>
					{
						// only require buy button was clicked (not "no thanks" or "x" button for dialog))
						if (args.Result == MessageBoxResult.OK)
						{
							_telemetryDataCollector.RecordEvent(EventCategory.Advertisement, $"{buyScreen.ProductTelemetryName}_buy_button_clicked");
						}
					};
			}

			AbGui.Controls.Dialogs.AbMessageBox.AbMessageBox.ShowInternal(view);
		}
	}
}
