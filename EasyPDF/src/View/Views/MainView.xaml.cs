/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace EasyPDF.View.Views {
		
	public partial class MainView : UserControl {
		
		#region Constructors

		public MainView() {
			this.InitializeComponent();
		}
		#endregion

	}
}
