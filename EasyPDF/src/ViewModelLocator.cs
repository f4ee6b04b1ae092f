using Autofac;
using EasyPDF.ViewModel.ViewModels;

namespace EasyPDF
{
    /// <summary>
    /// Hands each view the view model registered for it in the app's container. One instance lives
    /// in App.xaml's resources under the key "Locator"; views bind their DataContext to it.
    /// </summary>
    public class ViewModelLocator
    {
        public MainWindowViewModel MainWindow => Resolve<MainWindowViewModel>();

        public MainViewModel Main => Resolve<MainViewModel>();

        public SettingsViewModel Settings => Resolve<SettingsViewModel>();

        public WorkspaceViewModel Workspace => Resolve<WorkspaceViewModel>();

        public PagePreviewViewModel PagePreview => Resolve<PagePreviewViewModel>();

        public DefineSignatureViewModel DefineSignature => Resolve<DefineSignatureViewModel>();

        public DevViewModel Dev => Resolve<DevViewModel>();

        private static T Resolve<T>() => App.Container.Resolve<T>();
    }
}
