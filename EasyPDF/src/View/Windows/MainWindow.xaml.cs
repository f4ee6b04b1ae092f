using System.Windows;
using System.Windows.Controls;

namespace EasyPDF.View.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// All views share one grid cell, and later XAML children render above earlier ones.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
