/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace EasyPDF.View.Views {
	
	public partial class SideBarView : UserControl {
		
		#region Constructors

		public SideBarView() {
			this.InitializeComponent();
		}

		#endregion

	}
}
