using System.Windows.Controls;
using EasyPDF.ViewModel.ViewModels;

namespace EasyPDF.View.Controls
{
    /// <summary>
    /// Content of every user prompt: title, message, the buttons of the view model and the
    /// optional "do not show again" box. The view model reports the clicked button.
    /// </summary>
    public partial class CustomMessageBoxControl : UserControl
    {
        public CustomMessageBoxControl(CustomMessageBoxViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
