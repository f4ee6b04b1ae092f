// Stand-in for the maker's application framework (AbDefault): base of the application's settings
// view model.
using AbDefault.Model;
using AbLanguage;
using AbLog.Commons.Interfaces;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AlbeLix.ViewModels;

namespace AbDefault.ViewModel.ViewModels.Settings
{
    /// <summary>
    /// Holds what the settings screen works on: the application's settings and information, the
    /// signed-in user's e-mail (empty when nobody is signed in), language and log.
    /// </summary>
    public abstract class SettingsViewModelBase : BaseViewModel
    {
        public AppInformation AppInformation { get; }

        public ISettings Settings { get; }

        public string UserEmail { get; }

        public Language Language { get; }

        protected IAbLog Log { get; }

        protected SettingsExportImportConfiguration ExportImportConfiguration { get; }

        protected SettingsViewModelBase(AppInformation appInformation, ISettings settings, IAbLog log, Language language, string userEmail,
            SettingsExportImportConfiguration configuration)
        {
            AppInformation = appInformation;
            Settings = settings;
            Log = log;
            Language = language;
            UserEmail = userEmail;
            ExportImportConfiguration = configuration;
        }
    }
}
