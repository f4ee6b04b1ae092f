using System.Windows.Controls;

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

	}
}
