// Stand-in for the maker's application framework (AbDefault): the application base class that
// starts the program, holds the app-wide objects and ends it.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using AbDefault.Model.TipScreen;
using AbDefault.View;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbLanguage;
using AbLog;
using AbLog.Commons.Interfaces;
using AbTelemetry;
using AlbeLix.Helper;
using AlbeLix.Interfaces;
using AlbeLix.Models;

namespace AbDefault
{
    /// <summary>
    /// On start: creates the AppInformation and the log (a file in the app's local data folder),
    /// reads the command line, creates the settings and the language, then creates the main
    /// window, gives it the message-box layer and shows it. The switches /install, /uninstall,
    /// /bugreport and /singleinstance start a mode in which no main window is made and the program
    /// ends at once (/install first runs OnInstallMode). On exit: OnTrackStop, then CleanUp.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        private const string LogFileName = "application.log";

        private bool _trackStopped;

        public static AppInformation AppInformation { get; private set; }

        public static IAbLog Log { get; private set; }

        public static ISettings Settings { get; private set; }

        public static Language Language { get; private set; }

        public static bool InstallMode { get; private set; }

        public static bool UninstallMode { get; private set; }

        public static bool BugReporterMode { get; private set; }

        /// <summary>
        /// Set when this start only hands over to a running instance and then ends.
        /// </summary>
        public static bool IsShuttingDownFromSingleInstance { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            AppInformation = CreateAppInformation();
            Log = new AbFileLog(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation), LogFileName));
            AbTelemetryFacade.Log = Log;
            Log.Info($"Starting {AppInformation.AppName} {AppInformation.Version}.");
            var showMainWindow = EvaluateCommandLineParameters();
            Settings = InitializeSettings(AppInformation);
            Language = new Language();

            if (InstallMode)
                OnInstallMode();

            if (!showMainWindow)
            {
                Shutdown();
                return;
            }

            var window = CreateMainWindow();
            MainWindow = window;
            window.Closing += MainWindow_Closing;
            AbMessageBox.AddLayer(window);
            window.Show();
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            base.OnSessionEnding(e);
            if (!e.Cancel)
            {
                _trackStopped = true;
                OnTrackStop(true);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (!_trackStopped)
                OnTrackStop(false);
            Settings?.Save();
            CleanUp();
            base.OnExit(e);
        }

        /// <summary>
        /// Sets the mode flags from the command-line switches (case does not matter). Returns true
        /// when no mode switch was given, that is, when the main window is to be shown.
        /// </summary>
        protected virtual bool EvaluateCommandLineParameters()
        {
            var args = Environment.GetCommandLineArgs().Skip(1).Select(a => a.ToLowerInvariant()).ToList();
            InstallMode = args.Contains("/install");
            UninstallMode = args.Contains("/uninstall");
            BugReporterMode = args.Contains("/bugreport");
            IsShuttingDownFromSingleInstance = args.Contains("/singleinstance");
            return !(InstallMode || UninstallMode || BugReporterMode || IsShuttingDownFromSingleInstance);
        }

        protected abstract AppInformation CreateAppInformation();

        protected abstract ISettings InitializeSettings(AppInformation appInformation);

        protected abstract Window CreateMainWindow();

        /// <summary>
        /// Runs in install mode, after the settings exist: writes them, so the installed program
        /// finds its data folder and settings file.
        /// </summary>
        protected virtual void OnInstallMode()
        {
            Settings.Save();
            Log.Info("Install mode: settings written.");
        }

        /// <summary>
        /// Runs once when the program ends; systemShutdown is true when the Windows session ends.
        /// </summary>
        protected virtual void OnTrackStop(bool systemShutdown)
        {
            Log?.Info($"Session ended{(systemShutdown ? " by the end of the Windows session" : "")}; {AbTelemetryFacade.GetLocalEvents().Count} telemetry events were recorded locally.");
        }

        /// <summary>
        /// Closes the log; later log calls are dropped.
        /// </summary>
        protected virtual void CleanUp()
        {
            (Log as IDisposable)?.Dispose();
        }

        protected virtual void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            Log?.Info("Main window closing.");
        }

        protected virtual TipScreenParameter GetTipScreenParameter()
        {
            return new TipScreenParameter { AppTitle = AppInformation.Title };
        }

        /// <summary>
        /// Shows the tip screen of the limited edition as a dialog over the main window.
        /// </summary>
        protected void ShowTipScreen()
        {
            var tipScreen = new TipScreenWindow(GetTipScreenParameter(), "You are using the limited edition. Some functions are limited or only available in the full edition.")
            {
                Owner = MainWindow
            };
            tipScreen.ShowDialog();
        }
    }
}
