using System.Windows;
using System.Windows.Controls;

namespace EasyPDF.View.Views
{
    /// <summary>
    /// Interaction logic for BuyScreenView.xaml
    /// </summary>
    public partial class BuyScreenView : UserControl
    {
        /// <summary>
        /// Layout holds only the buy button. No handlers are wired here.
        /// </summary>
        public BuyScreenView()
        {
            InitializeComponent();
        }
    }
}
