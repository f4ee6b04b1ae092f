/*
 * Code-behind for the signature definition view. It moves keyboard focus to the signature text box
 * when the user switches to the text tab.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using EasyPDF.View.Controls;

namespace EasyPDF.View.Views
{
    /// <summary>
    /// Interaction logic for DefineSignatureView.xaml
    /// </summary>
    public partial class DefineSignatureView : UserControl
    {
        public DefineSignatureView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus only moves once the view is loaded, the selector shows index 1, and the text box
        /// is still blank, so switching tabs leaves existing text alone.
        /// </summary>
        private void ViewSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //HACK: Focus to text box when visible
            if (IsLoaded && ViewSelector.SelectedIndex == 1 && string.IsNullOrWhiteSpace(SignatureTextBox.Text))
            {
                Keyboard.Focus(SignatureTextBox);
            }
        }
    }
}
