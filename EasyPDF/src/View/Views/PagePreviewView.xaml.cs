using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbGui.Controls.Dialogs.AbMessageBox.View;
using EasyPDF.Helpers;
using EasyPDF.ViewModel.ViewModels;

namespace EasyPDF.View.Views {
	
	public partial class PagePreviewView : UserControl  {
		
		#region Fields

		// Fields
		bool						_isNavigatingRight;
		AbMessageBoxPanel			_abMessageBoxPanel;
		#endregion

		#region Constructors

		/// <summary>
		/// Hooks are attached on Loaded because the logical root and message box container only
		/// exist once the view is in the tree.
		/// </summary>
		public PagePreviewView() {
			
			this.InitializeComponent();
			Loaded += this.OnLoaded;
		}

		#endregion

		#region Event handlers

		void OnLoaded(object sender, RoutedEventArgs e) {

			// Keys are caught on the root's preview event so navigation works wherever focus is
			// inside the window. Loaded can fire again, so each handler is removed before it is
			// added, and a key runs its command once.
			var logicalRoot = this.GetLogicalRoot<UIElement>();
			logicalRoot.PreviewKeyDown       -= this.OnKeyPressed;
			logicalRoot.PreviewKeyDown       += this.OnKeyPressed;

			// Get AbMessageBox container and corresponding panel
			var children = logicalRoot.FindVisualChildren<ContentControl>();
			var container = children?.Find(delegate (ContentControl cc) {
				return cc.Name == "AbMessageBoxContainer";
			});

			// Stays null if no container with this name holds an AbMessageBoxPanel, which the key
			// handler then dereferences.
			_abMessageBoxPanel = container?.Content as AbMessageBoxPanel;

			this.PageNoEdit.TextChanged -= this.OnPageNoTextChanged;
			this.PageNoEdit.TextChanged += this.OnPageNoTextChanged;
		}

		/// <summary>
		/// Checks which keys were pressed and sports caret places if needed
		/// </summary>
		/// <param name="isNavigatingRight">Indicates navigation to the right</param>
		bool CheckForCaretMotion(Key key, out bool isNavigatingRight) {

			// Returns true when the key should only move the caret inside the page box instead of
			// changing page.
			isNavigatingRight = false;
			if (!this.PageNoEdit.IsKeyboardFocused)
				return false;

			// Check for caret movement
			switch (key) {

				case Key.PageUp:
				case Key.Home:
				case Key.Left:
				if (this.PageNoEdit.CaretIndex > 0)
					return true;
				break;
				
				case Key.PageDown:
				case Key.End:
				if (this.PageNoEdit.CaretIndex < this.PageNoEdit.Text.Length)
					return true;
				// Caret already at the end, so the key falls through to page navigation and marks
				// it as rightward.
				isNavigatingRight = true;
				break;

				case Key.Right:
				if (this.PageNoEdit.CaretIndex < this.PageNoEdit.Text.Length)
					return true;
				isNavigatingRight = true;
				break;
			}

			return false;
		}

		void OnKeyPressed(object sender, KeyEventArgs e) {

			// Ignore event if we are not active control or a message box is displayed
			if (!this.IsVisible || _abMessageBoxPanel.HasChildren)
				return;

			// Check for caret motion
			if (CheckForCaretMotion(e.Key, out var isNavigatingRight))
				return;

			// The view model is assumed to be a PagePreviewViewModel; any other DataContext yields
			// null here.
			var vm = this.DataContext as PagePreviewViewModel;
			ICommand cmd;
			switch (e.Key) {

				case Key.Escape:
				cmd = vm.ClosePreviewCommand;
				break;
				case Key.Home:
				cmd = vm.FirstPageCommand;
				break;

				case Key.Left: // Navigation record right to left if text is tyed in manually
				case Key.PageUp:
				cmd = vm.PreviousPageCommand;
				break;

				case Key.Right:// Navigation record left to right if text is tyed in manually
				case Key.PageDown:
				cmd = vm.NextPageCommand;
				break;
				case Key.End:
				cmd = vm.LastPageCommand;
				break;

				default:
				return;
			}

			if (cmd.CanExecute(null)) {

				// Set only for the duration of Execute so the resulting TextChanged knows the move
				// came from rightward navigation.
				_isNavigatingRight = isNavigatingRight;
				try {
					cmd.Execute(null);
				}
				finally {
					// Reset in finally so a throwing command cannot leave later text changes
					// treated as navigation.
					_isNavigatingRight = false;
				}
				
				// Marked handled only when a command ran, so unmatched or disabled keys still
				// reach other handlers.
				e.Handled = true;
			}
		}

		/// <summary>
		/// Sets the caret position back to 0 when manually tiping in the page number and using left arrow key
		/// </summary>
		void OnPageNoTextChanged(object sender, TextChangedEventArgs e) {

			// After rightward navigation replaces the text, the caret would sit at 0; moving it to
			// the end keeps further Right or End presses navigating.
			if (!_isNavigatingRight || !this.PageNoEdit.IsKeyboardFocused || this.PageNoEdit.CaretIndex > 0)
				return;

		    this.PageNoEdit.CaretIndex = this.PageNoEdit.Text.Length;
		}
		#endregion

	}
}
