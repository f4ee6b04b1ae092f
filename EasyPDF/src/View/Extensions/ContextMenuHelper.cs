/*
 * When EnableLeftClick is true, a left click opens the element's ContextMenu as a right click
 * would. A Button is hooked on Click and any other UIElement on MouseLeftButtonUp, and false
 * unhooks the same event. The click handler then gives the menu a DataContext, anchors the menu to
 * the element and opens it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EasyPDF.View.Extensions {
	public static class ContextMenuHelper {

		#region Attached properties

		public static readonly DependencyProperty EnableLeftClickProperty =
				DependencyProperty.RegisterAttached("EnableLeftClick", typeof(bool), typeof(ContextMenuHelper),
																						new UIPropertyMetadata(false, OnEnableLeftClickChanged));

		public static bool GetEnableLeftClick(DependencyObject obj) {
			return (bool)obj.GetValue(EnableLeftClickProperty);
		}

		public static void SetEnableLeftClick(DependencyObject obj, bool value) {
			obj.SetValue(EnableLeftClickProperty, value);
		}

		static void OnEnableLeftClickChanged(object sender, DependencyPropertyChangedEventArgs e) {

			var uiElement = sender as UIElement;
			if (uiElement is null)
				return;

			if (e.NewValue is bool && ((bool)e.NewValue) == true) {

				// Click is used for buttons because Button handles the mouse-up itself, so a
				// MouseLeftButtonUp handler on it would not run.
				Button button = uiElement as Button;
				if (button is not null)
					button.Click += OnMouseClick;
				else
					uiElement.MouseLeftButtonUp += OnMouseClick;

			} else {

				Button button = uiElement as Button;
				if (button is not null)
					button.Click -= OnMouseClick;
				else
					uiElement.MouseLeftButtonUp -= OnMouseClick;
			}
		}

		static void OnMouseClick(object sender, RoutedEventArgs e) {

			// Handle left mouse button as if it was a right mouse button
			var ctrl = sender as FrameworkElement;
			if (ctrl != null) {

				// The menu opens in its own popup and does not pick up the element's DataContext,
				// so one is bound here the first time. The binding's Source is the object the
				// element holds at that moment.
				if (ctrl.ContextMenu.DataContext is null)
					ctrl.ContextMenu.SetBinding(ContextMenu.DataContextProperty, new Binding() { Source = ctrl.DataContext });
				ctrl.ContextMenu.PlacementTarget = ctrl;
				ctrl.ContextMenu.IsOpen = true;

				// Shows the element in its Pressed look while the menu is open.
				VisualStateManager.GoToState(ctrl, "Pressed", true);
			}
		}
		#endregion

	}
}
