using System.Windows.Controls;
using System.Windows.Input;

namespace EasyPDF.View.Views {
	
	public partial class WorkspaceView : UserControl {
		
		#region Constructors

		/// <summary>
		/// Loads the XAML-defined layout.
		/// </summary>
		public WorkspaceView() {
			this.InitializeComponent();
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// A right click on a page opens the context menu without toggling the page's selection,
		/// which the multiple selection mode of the list would do.
		/// </summary>
		private void PageItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			e.Handled = true;
		}

		#endregion

	}
}
