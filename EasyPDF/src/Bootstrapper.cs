/*
 * Builds the Autofac container from which the application's services, view models and controls are
 * resolved. Objects created before the container exists (log, language, settings, app information)
 * are registered as existing instances, and most services are singletons shared across the whole
 * app. Document loaders, exporters and the per-document and per-page view models get a new
 * instance on every resolve. Flags in appInfo choose between alternative implementations, with
 * each conditional registration followed by a fallback.
 */
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AbDefault;
using AbLanguage.Interface;
using AbLog.Commons;
using AbLog.Commons.Interfaces;
using AbRegistration;
using AbTelemetry.Implementation;
using Autofac;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Services;
using EasyPDF.Services.Approvers;
using EasyPDF.Services.Telemetry;
using EasyPDF.View.Controls;
using EasyPDF.View.Windows;
using EasyPDF.ViewModel.Commands;
using EasyPDF.ViewModel.ViewModels;
using Easy.MessageHub;

namespace EasyPDF
{
    public static class Bootstrapper
    {
        public static IContainer BuildContainer(AppInformation appInfo)
        {
            AbstractApplication.Log?.Info("Initializing DI Container");
            var builder = new ContainerBuilder();

            // ExternallyOwned keeps the container from disposing these shared objects when it is
            // disposed, because they come from AbstractApplication and App rather than from the
            // container.
            builder.RegisterInstance(AbstractApplication.Log).As<IAbLog>().ExternallyOwned();
            builder.RegisterInstance(AbstractApplication.Language).As<ILanguage>().ExternallyOwned();
            builder.RegisterInstance(App.Settings).As<AppSettings>().ExternallyOwned();
            builder.RegisterInstance(AbstractApplication.AppInformation).As<AppInformation>().ExternallyOwned();

            // SetupMessageHub runs once, right after the single MessageHub instance is created and
            // before any consumer receives it.
            builder
                .RegisterType<MessageHub>()
                .OnActivated(SetupMessageHub)
                .As<IMessageHub>()
                .SingleInstance();
            
            // SingleInstance means every resolve returns the same object for the container's
            // lifetime, so these services share their state with every consumer.
            builder.RegisterType<TelemetryDataCollector>().As<ITelemetryDataCollector>().SingleInstance();
            builder.RegisterType<AllDocumentsHost>().As<IAllDocumentsHost>().SingleInstance();
            builder.RegisterType<NewDocumentNameProvider>().As<INewDocumentNameProvider>().SingleInstance();
            builder.RegisterType<UniqueColorProvider>().As<IColorProvider>().SingleInstance();
            builder.RegisterType<PageDeletionManager>().As<IPageDeletionManager>().SingleInstance();

            builder.RegisterType<AbMessageBoxService>().As<IUserPromptService>().SingleInstance();

            builder.RegisterType<PdfSharpImageDocumentGenerator>().As<IImageDocumentGenerator>().SingleInstance();
            builder.RegisterType<PdfiumSharpPageRenderer>().As<IPageRenderer>().SingleInstance();

            // Registered only as its concrete type, so it cannot be resolved through an interface.
            builder.RegisterType<SignatureStrokesFileManager>().SingleInstance();

            // With no lifetime given, each resolve creates a new instance, and these
            // library-specific loaders and exporters are reachable only by their concrete types.
            builder.RegisterType<PdfiumSharpDocumentLoader>();
            builder.RegisterType<PdfSharpDocumentLoader>();

            builder.RegisterType<PdfiumSharpDocumentExporter>();
            builder.RegisterType<PdfSharpDocumentExporter>();

            builder.RegisterType<DocumentLoader>().As<IDocumentLoader>();
            builder.RegisterType<DocumentExporter>().As<IDocumentExporter>();

            builder.RegisterType<AppCloseApprover>();

            // Autofac evaluates OnlyIf and IfNotRegistered in registration order during Build, so
            // this conditional line must stay before the fallback. When TipScreen is true,
            // IOperationValidator resolves to the lite validator, and otherwise to the unlimited
            // one.
            builder.RegisterType<LiteVersionOperationValidator>().As<IOperationValidator>().OnlyIf(c => appInfo.Features.TipScreen);
            builder.RegisterType<UnlimitedOperationValidator>().As<IOperationValidator>().IfNotRegistered(typeof(IOperationValidator));

            builder.RegisterType<ExportDocumentCommand>().SingleInstance();
            builder.RegisterType<ExportDocumentWithPasswordCommand>();

            builder.RegisterType<MainViewModel>().SingleInstance();
            // GetUserEmail is called once while the container is built, so the singleton receives
            // the email as it was at startup.
            builder.RegisterType<SettingsViewModel>().WithParameter("userEmail", AbRegistrationFacade.GetUserEmail()).SingleInstance();
            builder.RegisterType<MainWindowViewModel>().SingleInstance();
            // AsSelf together with the interface makes both lookups return the same singleton
            // instance.
            builder.RegisterType<WorkspaceViewModel>().AsSelf().As<IWorkspace>().SingleInstance();
            builder.RegisterType<PagePreviewViewModel>().AsSelf().As<IPagePreviewer>().SingleInstance();
            builder.RegisterType<DefineSignatureViewModel>().SingleInstance();
            builder.RegisterType<SignatureContentViewModel>();
            builder.RegisterType<PasswordInputViewModel>();
            // These view models are created anew on each resolve, so every document pool, document
            // and page gets its own object.
            builder.RegisterType<DocumentPoolViewModel>().As<IDocumentPool>();
            builder.RegisterType<DocumentViewModel>().As<IDocument>();
            builder.RegisterType<PageViewModel>().As<IPage>();
            builder.RegisterType<DevViewModel>().SingleInstance();

            // Uses the same ordering rule as the validators: with Advertisements off,
            // AdBreakViewModel cannot be resolved and IInjectedContentControl falls back to
            // PlaceholderControl.
            builder.RegisterType<AdBreakViewModel>().OnlyIf(c => appInfo.Features.Advertisements);
            builder.RegisterType<AdBreakControl>().As<IInjectedContentControl>().OnlyIf(c => appInfo.Features.Advertisements);
            builder.RegisterType<PlaceholderControl>().As<IInjectedContentControl>().IfNotRegistered(typeof(IInjectedContentControl));

            return builder.Build();
        }

        /// <summary>
        /// Activation handler for the MessageHub. It resolves its dependencies from the activating
        /// context, not from a finished container.
        /// </summary>
        private static void SetupMessageHub(Autofac.Core.IActivatedEventArgs<MessageHub> args)
        {
            var messageHub = args.Instance;

            var appInformation = args.Context.Resolve<AppInformation>();
            var log = args.Context.Resolve<IAbLog>();

            log?.Debug("Setting up MessageHub");
            // The global handler logs the type and payload of every published message, and it is
            // only attached in debug mode.
            if (appInformation.DebugMode)
            {
                messageHub.RegisterGlobalHandler(
                    (type, eventObject) => log?.Debug($"Type: {type} - Event: {eventObject}")
                );
            }

            log?.Debug("MessageHub set up.");
        }
    }
}
