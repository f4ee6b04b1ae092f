using System.Runtime.CompilerServices;
using System.Windows.Input;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using EasyPDF.Interfaces;
using EasyPDF.Model.Enums;
using EasyPDF.Model.Messages;
using Easy.MessageHub;

namespace EasyPDF.ViewModel.ViewModels
{
    public class MainWindowViewModel : BaseViewModel
    {
        private AvailableView _selectedView = AvailableView.Start;
        private AvailableView _previousView = AvailableView.Start;

        public AvailableView SelectedView
        {
            get { return _selectedView; }
            set { SetProperty(ref _selectedView, value); }
        }

        public bool IsDebugMode
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        public object StartViewDataContext { get; }

        public ICommand SwitchViewCommand { get; }


        public MainWindowViewModel(IWorkspace workspace, IMessageHub messageHub)
        {
            StartViewDataContext = workspace.DocumentPools[0];

            SwitchViewCommand = new RelayCommandGeneric<AvailableView>(SwitchView);

            messageHub.Subscribe<SelectView>(msg => { SwitchView(msg.View); });
        }

        private void SwitchView(AvailableView newView)
        {
            // "Previous" is a request to go back: switch back to the view shown before this one
            if (newView == AvailableView.Previous)
            {
                newView = _previousView;
            }

            _previousView = SelectedView;
            SelectedView = newView;
        }
    }
}
