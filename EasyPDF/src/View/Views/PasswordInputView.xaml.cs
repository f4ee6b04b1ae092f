/*
 * Copies the box's password into the PasswordInputViewModel on every change. If the DataContext is
 * another type or the sender is not a PasswordBox, nothing is set.
 */
using System.Windows;
using System.Windows.Controls;
using EasyPDF.ViewModel.ViewModels;

namespace EasyPDF.View.Views {
	
	public partial class PasswordInputView : UserControl {
		
		#region Constructors

		public PasswordInputView() {
			this.InitializeComponent();
		}

		#endregion

		#region Event handlers

		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) {

			var vm = this.DataContext as PasswordInputViewModel;
			var pwd = sender as PasswordBox;
			if (vm is not null && pwd is not null)
				vm.Password = pwd.Password;
		}
		#endregion

	}
}
