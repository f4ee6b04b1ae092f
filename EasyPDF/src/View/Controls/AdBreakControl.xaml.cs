/*
 * Hosts an ad-break view model as its data context and starts that model's ad rotation when
 * constructed.
 */
using System.Windows.Controls;
using EasyPDF.Interfaces;
using EasyPDF.ViewModel.ViewModels;

namespace EasyPDF.View.Controls
{
    public partial class AdBreakControl : UserControl, IInjectedContentControl
    {
        public AdBreakControl(AdBreakViewModel adBreakVM)
        {
            DataContext = adBreakVM;
            InitializeComponent();
            // Rotation starts only after the XAML components have been initialized against the
            // view model.
            adBreakVM.StartAdRotation();
        }
    }
}
