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
    /// Holds what the settings screen works on: the application's settings. The other arguments
    /// are taken as SettingsViewModel passes them and not used.
    /// </summary>
    public abstract class SettingsViewModelBase : BaseViewModel
    {
        public ISettings Settings { get; }

        protected SettingsViewModelBase(AppInformation appInformation, ISettings settings, IAbLog log, Language language, string userEmail,
            SettingsExportImportConfiguration configuration)
        {
            Settings = settings;
        }
    }
}
