/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace EasyPDF.View.Views {
	
	public partial class StartView : UserControl {
		
		#region Constructors

		public StartView() {
			this.InitializeComponent();
		}

		#endregion

	}
}
