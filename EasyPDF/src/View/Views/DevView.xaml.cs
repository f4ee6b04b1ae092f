using System.Windows;
using System.Windows.Controls;

namespace EasyPDF.View.Views
{
    /// <summary>
    /// Interaction logic for DevView.xaml
    /// </summary>
    public partial class DevView : UserControl
    {
        /// <summary>
        /// Hosts only a ColorSelector. Nothing is wired in code-behind.
        /// </summary>
        public DevView()
        {
            InitializeComponent();
        }
    }
}
