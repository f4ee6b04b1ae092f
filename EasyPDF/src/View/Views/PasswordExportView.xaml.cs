/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace EasyPDF.View.Views {
	
	public partial class PasswordExportView : UserControl {
		
		#region Constructors

		public PasswordExportView() {
			this.InitializeComponent();
		}

		#endregion

	}
}
