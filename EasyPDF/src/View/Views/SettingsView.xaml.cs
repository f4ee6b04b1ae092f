/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace EasyPDF.View.Views {
	
	public partial class SettingsView : UserControl  {
		
		#region Constructors

		public SettingsView() {
			this.InitializeComponent();
		}

		#endregion

	}
}
