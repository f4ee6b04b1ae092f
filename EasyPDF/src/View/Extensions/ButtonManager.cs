/*
 * Attached properties that let a button's markup carry a glyph and layout settings for it: the
 * glyph content, the side it docks to, its size and alignment, and a margin for the text. No
 * change callback is registered, so setting a value does nothing here. The values only take effect
 * where a style, template or binding reads them. Each property has a static Get/Set pair so it can
 * be set from XAML as ButtonManager.Name.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyPDF.View.Extensions {

	/// <summary>
	/// Adds support for adding an additional icon to a button. 
	/// </summary>
	public static class ButtonManager {

		#region Attached properties

		/// <summary>
		/// Typed as object, so the glyph can be any content, such as an image, a shape or text; the
		/// default null means no glyph.
		/// </summary>
		public static readonly DependencyProperty GlyphProperty =
				DependencyProperty.RegisterAttached("Glyph", typeof(object), typeof(ButtonManager),
																						new PropertyMetadata(null));

		public static object GetGlyph(DependencyObject obj) {
			return obj.GetValue(GlyphProperty);
		}

		public static void SetGlyph(DependencyObject obj, object value) {
			obj.SetValue(GlyphProperty, value);
		}

		/// <summary>
		/// Defaults to Dock.Left, so an unset dock puts the glyph before the text.
		/// </summary>
		public static readonly DependencyProperty GlyphDockProperty =
				DependencyProperty.RegisterAttached("GlyphDock", typeof(Dock), typeof(ButtonManager),
																						new PropertyMetadata(Dock.Left));

		public static Dock GetGlyphDock(DependencyObject obj) {
			// The cast cannot fail, because the property system only stores Dock values for this
			// property.
			return (Dock)obj.GetValue(GlyphDockProperty);
		}

		public static void SetGlyphDock(DependencyObject obj, Dock value) {
			obj.SetValue(GlyphDockProperty, value);
		}

		/// <summary>
		/// NaN is the WPF value for an unset size, so by default the glyph sizes to its content
		/// rather than to a fixed width.
		/// </summary>
		public static readonly DependencyProperty GlyphWidthProperty =
				DependencyProperty.RegisterAttached("GlyphWidth", typeof(double), typeof(ButtonManager),
																						new PropertyMetadata(double.NaN));

		public static double GetGlyphWidth(DependencyObject obj) {
			return (double)obj.GetValue(GlyphWidthProperty);
		}

		public static void SetGlyphWidth(DependencyObject obj, double value) {
			obj.SetValue(GlyphWidthProperty, value);
		}

		/// <summary>
		/// Same as the width: NaN leaves the height to the glyph's content.
		/// </summary>
		public static readonly DependencyProperty GlyphHeightProperty =
				DependencyProperty.RegisterAttached("GlyphHeight", typeof(double), typeof(ButtonManager),
																						new PropertyMetadata(double.NaN));

		public static double GetGlyphHeight(DependencyObject obj) {
			return (double)obj.GetValue(GlyphHeightProperty);
		}

		public static void SetGlyphHeight(DependencyObject obj, double value) {
			obj.SetValue(GlyphHeightProperty, value);
		}

		/// <summary>
		/// Stretch is the usual WPF default for alignment, so an unset glyph fills the space it is
		/// given horizontally.
		/// </summary>
		public static readonly DependencyProperty GlyphHorizontalAlignmentProperty =
				DependencyProperty.RegisterAttached("GlyphHorizontalAlignment", typeof(HorizontalAlignment), typeof(ButtonManager),
																						new PropertyMetadata(HorizontalAlignment.Stretch));

		public static HorizontalAlignment GetGlyphHorizontalAlignment(DependencyObject obj) {
			return (HorizontalAlignment)obj.GetValue(GlyphHorizontalAlignmentProperty);
		}

		public static void SetGlyphHorizontalAlignment(DependencyObject obj, HorizontalAlignment value) {
			obj.SetValue(GlyphHorizontalAlignmentProperty, value);
		}

		public static readonly DependencyProperty GlyphVerticalAlignmentProperty =
				DependencyProperty.RegisterAttached("GlyphVerticalAlignment", typeof(VerticalAlignment), typeof(ButtonManager),
																						new PropertyMetadata(VerticalAlignment.Stretch));

		public static VerticalAlignment GetGlyphVerticalAlignment(DependencyObject obj) {
			return (VerticalAlignment)obj.GetValue(GlyphVerticalAlignmentProperty);
		}

		public static void SetGlyphVerticalAlignment(DependencyObject obj, VerticalAlignment value) {
			obj.SetValue(GlyphVerticalAlignmentProperty, value);
		}

		/// <summary>
		/// A zero Thickness default means the text gets no extra space around it unless a margin is
		/// set.
		/// </summary>
		public static readonly DependencyProperty TextMarginProperty =
				DependencyProperty.RegisterAttached("TextMargin", typeof(Thickness), typeof(ButtonManager),
																						new PropertyMetadata(new Thickness(0)));

		public static Thickness GetTextMargin(DependencyObject obj) {
			return (Thickness)obj.GetValue(TextMarginProperty);
		}

		public static void SetTextMargin(DependencyObject obj, Thickness value) {
			obj.SetValue(TextMarginProperty, value);
		}
		#endregion

	}
}
