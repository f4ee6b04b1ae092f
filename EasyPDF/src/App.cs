using System;
using System.IO;
using System.Windows;
using AlbeLix.Factories;
using AlbeLix.Models;
using AbDefault;
using AbLog;
using AbLog.Commons;
using Autofac;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Properties;
using AlbeLix.Helper;

namespace EasyPDF
{
    public partial class App : AbstractApplication
    {

        public static AppSettings Settings => (AbstractApplication.Settings as AppSettings);

        private IContainer _diContainer;

        internal static IContainer Container => ((App)Current)._diContainer;

        protected override AppInformation CreateAppInformation()
        {
            return EvaluateCompilerFeatureFlags(AppInformationFactory.Create(EasyPDF.Properties.Settings.Default.Properties));
        }

        protected override Window CreateMainWindow()
        {
            _diContainer = Bootstrapper.BuildContainer(AppInformation);
            return new EasyPDF.View.Windows.MainWindow();
        }


        protected override AlbeLix.Interfaces.ISettings InitializeSettings(AppInformation appInformation)
        {
            var jsonBackupSettingsPath = ApplicationPathHelper.GetApplicationJsonSettingsPath(appInformation);
            var retVal = new AppSettings(jsonBackupSettingsPath);

            try
            {
                if (System.IO.File.Exists(jsonBackupSettingsPath))
                {
                    retVal = AppSettings.Load(jsonBackupSettingsPath) ?? retVal;
                }
            }
            catch (Exception e)
            {
                Log?.Error("Loading settings failed!", e);
            }

            return retVal;
        }

        protected override void OnTrackStop(bool systemShutdown)
        {
            if (!IsShuttingDownFromSingleInstance && !InstallMode && !UninstallMode && !BugReporterMode)
            {
                _diContainer.Resolve<ITelemetryDataCollector>()?.RecordCollectedValues(true);
            }
            base.OnTrackStop(systemShutdown);
        }

        protected override void OnInstallMode()
        {
            base.OnInstallMode();
        }

        protected override void CleanUp()
        {
            ImportProxiesHelper.Purge(Log);
            Log?.Info("Shutting down.");
            base.CleanUp();
        }

        protected override AbDefault.Model.TipScreen.TipScreenParameter GetTipScreenParameter()
        {
            var retVal = base.GetTipScreenParameter();
            retVal.OverrideWebsiteLink = "https://go.softvendor.example/inappadbuyfull/134/trial-within/aep-w-tf";
            return retVal;
        }

        protected override void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsShuttingDownFromSingleInstance)
                e.Cancel = _diContainer.Resolve<EasyPDF.Services.Approvers.AppCloseApprover>().ProcessCloseRequest();

            if (!e.Cancel)
            {
                base.MainWindow_Closing(sender, e);
            }
        }

        protected override bool EvaluateCommandLineParameters()
        {
            var retVal = base.EvaluateCommandLineParameters();
            Log?.Info("CommandLine: " + Environment.CommandLine);
            return retVal;
        }

        internal AbDefault.Model.TipScreen.TipScreenParameter GetInternalTipScreenParameter()
        {
            return GetTipScreenParameter();
        }

        internal void ShowInternalTipScreen(bool force = false)
        {
            if (force || AbDefault.AbstractApplication.AppInformation.Features.TipScreen)
            {
                base.ShowTipScreen();
            }
        }

        private static AppInformation EvaluateCompilerFeatureFlags(AppInformation appInformation)
        {
            appInformation.Purpose = Purpose.Professional;
            appInformation.Features.LiteRegistration = true;
#if (COMMERCIAL || OBROTIA || OBROTIA_RU || OBROTIA_JP) && SHARENA
            appInformation.Features.Advertisements = true;
#else
            appInformation.Features.Advertisements = false;
#endif

#if LITE_VERSION
            appInformation.Features.TipScreen = true;
#else
            appInformation.Features.TipScreen = false;
#endif
            appInformation.Features.Expires = false;
            return appInformation;
        }
    }
}
