/*
 * PasswordBox.Password is not a dependency property, so it cannot be bound; these attached
 * properties give it a bindable mirror. With BindPassword true the box's PasswordChanged event is
 * hooked. Typing flows to BoundPassword, and a new BoundPassword from a binding flows back into
 * Password. The UpdatingPassword flag and the handler being unhooked during the write stop the two
 * directions from feeding each other.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyPDF.View.Extensions {
	
	public static class PasswordBoxHelper {

		#region Attached properties

		public static readonly DependencyProperty BindPasswordProperty =
				DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordBoxHelper),
																						new PropertyMetadata(false, OnBindPasswordChanged));

		public static bool GetBindPassword(DependencyObject obj) {
			return (bool)obj.GetValue(BindPasswordProperty);
		}

		public static void SetBindPassword(DependencyObject obj, bool value) {
			obj.SetValue(BindPasswordProperty, value);
		}

		public static readonly DependencyProperty BoundPasswordProperty =
				DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxHelper),
																						new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

		public static string GetBoundPassword(DependencyObject obj) {
			return (string)obj.GetValue(BoundPasswordProperty);
		}

		public static void SetBoundPassword(DependencyObject obj, string value) {
			obj.SetValue(BoundPasswordProperty, value);
		}

		public static readonly DependencyProperty UpdatingPasswordProperty =
				DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxHelper),
																						new PropertyMetadata(false));

		public static bool GetUpdatingPassword(DependencyObject obj) {
			return (bool)obj.GetValue(UpdatingPasswordProperty);
		}

		public static void SetUpdatingPassword(DependencyObject obj, bool value) {
			obj.SetValue(UpdatingPasswordProperty, value);
		}

		static void OnBindPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

			if (d is not PasswordBox pwdBox)
				return;

			// The handler is removed only if it was added and added only if the new value is true,
			// so it is never attached twice.
			bool oldValue = (bool)e.OldValue;
			bool newValue = (bool)e.NewValue;
			if (oldValue)
				pwdBox.PasswordChanged -= HandlePasswordChanged;
			if (newValue)
				pwdBox.PasswordChanged += HandlePasswordChanged;
		}

		static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

			if (d is not PasswordBox pwdBox)
				return;

			// Update the Password prop
			if (GetBindPassword(d)) {

				// Unhooked so that setting Password here does not raise PasswordChanged and write
				// the same value back into BoundPassword. The finally block rehooks it even if the
				// setter throws.
				pwdBox.PasswordChanged -= HandlePasswordChanged;
				try {
					// While the flag is set, the change came from the box itself, so the box
					// already holds this value and is not overwritten.
					if (!GetUpdatingPassword(pwdBox))
						pwdBox.Password = (string)e.NewValue;
				}
				finally {
					pwdBox.PasswordChanged += HandlePasswordChanged;
				}
			}
		}

		static void HandlePasswordChanged(object sender, RoutedEventArgs e) {

			if (sender is not PasswordBox passwordBox)
				return;

			// The flag is set only for the moment BoundPassword is written, so
			// OnBoundPasswordChanged can tell this write from one made by a binding.
			SetUpdatingPassword(passwordBox, true);
			SetBoundPassword(passwordBox, passwordBox.Password);
			SetUpdatingPassword(passwordBox, false);
		}
		#endregion

	}
}
