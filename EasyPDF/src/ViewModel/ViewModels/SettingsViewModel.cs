/*
 * Extends the shared settings view model with this app's own options. Each property reads and
 * writes the AppSettings object held by the base class, and every set saves immediately. The
 * selected settings category can change through the view's command or a SelectSettingsCategory
 * message on the hub. Bound properties are refreshed when a SettingsChanged message arrives, and a
 * reset command clears all four do-not-show-again flags at once.
 */
using AlbeLix.Commands;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AbDefault.Model;
using AbDefault.ViewModel.ViewModels.Settings;
using AbLanguage;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using EasyPDF.Model;
using EasyPDF.Model.Enums;
using EasyPDF.Model.Messages;
using System.Windows;
using System.Windows.Input;


namespace EasyPDF.ViewModel.ViewModels
{
    public sealed class SettingsViewModel : SettingsViewModelBase
    {
        private SettingsCategory _selectedCategory;

        public SettingsCategory SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                SetProperty(ref _selectedCategory, value);
            }
        }

        public bool SelectSourceAfterDrop
        {
            get
            {
                // The base class stores Settings under its own type, so each access casts it back
                // to AppSettings; the constructor receives an AppSettings, which keeps these casts
                // valid.
                return ((AppSettings)Settings).SelectSourceAfterDrop;
            }
            set
            {
                ((AppSettings)Settings).SelectSourceAfterDrop = value;
                // There is no equality check, so every assignment saves and raises the change
                // notice, even one that repeats the current value.
                Settings.Save();
                InvokePropertyChanged(nameof(SelectSourceAfterDrop));
            }
        }

        public bool SelectTargetAfterDrop
        {
            get
            {
                return ((AppSettings)Settings).SelectTargetAfterDrop;
            }
            set
            {
                ((AppSettings)Settings).SelectTargetAfterDrop = value;
                Settings.Save();
                InvokePropertyChanged(nameof(SelectTargetAfterDrop));
            }
        }
        public bool AutoLockImportedDocuments
        {
            get
            {
                return ((AppSettings)Settings).AutoLockImportedDocuments;
            }
            set
            {
                ((AppSettings)Settings).AutoLockImportedDocuments = value;
                Settings.Save();
                InvokePropertyChanged(nameof(AutoLockImportedDocuments));
            }
        }

        public ICommand SelectCategoryCommand
        {
            get;
        }

        public ICommand ResetDoNotShowAgainCommand
        {
            get;
        }

        public SettingsViewModel(AppInformation appInformation, AppSettings settings, IAbLog logger, ILanguage language, IMessageHub messageHub, string userEmail, SettingsExportImportConfiguration configuration = null)
            : base(appInformation, settings, logger, language as Language, userEmail, configuration)
        {
            SelectCategoryCommand = new RelayCommandGeneric<SettingsCategory>((SettingsCategory c) => SelectCategory(c));
            ResetDoNotShowAgainCommand = new RelayCommand(ResetDoNotShowAgain);
            // A category chosen elsewhere goes through the same SelectCategory path that the
            // command uses.
            messageHub.Subscribe<SelectSettingsCategory>((msg) => SelectCategory(msg.Category));
            messageHub.Subscribe<SettingsChanged>(OnSettingsChanged);
        }

        private void OnSettingsChanged(SettingsChanged msg)
        {
            // These notices make bound views re-read the three properties from Settings, which
            // picks up values changed outside this view model.
            InvokePropertyChanged(nameof(SelectSourceAfterDrop));
            InvokePropertyChanged(nameof(SelectTargetAfterDrop));
            InvokePropertyChanged(nameof(AutoLockImportedDocuments));
        }

        private void SelectCategory(SettingsCategory category)
        {
            SelectedCategory = category;
        }

        private void ResetDoNotShowAgain(object obj)
        {
            ((AppSettings)Settings).CreateDocumentOnPoolDropDSA = false;
            ((AppSettings)Settings).ViewAfterExportDSA = false;
            ((AppSettings)Settings).AutoMergeOnBatchImportDSA = false;
            ((AppSettings)Settings).AutoLockImportedDocumentsDSA = false;
            // A single save follows all four assignments.
            Settings.Save();
        }
    }
}
