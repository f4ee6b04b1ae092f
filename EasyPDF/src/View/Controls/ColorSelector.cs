/*
 * ListBox of frozen colour brushes that keeps SelectedColor and the selected swatch in step.
 * Changing LastUsedColors rebuilds the items, last used colours first and the palette after, with
 * duplicates dropped. Changing SelectedColor selects the first brush of that colour, and clicking
 * a swatch writes its colour back to SelectedColor. The palette and the templates are static and
 * shared by every instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using EasyPDF.Helpers;

namespace EasyPDF.View.Controls
{
    /// <summary>
    /// Offers colour swatches, the last used colours first and then a fixed palette; clicking a
    /// swatch sets SelectedColor.
    /// </summary>
    public class ColorSelector : ListBox
    {
        /// <summary>
        /// Two-way by default, so a binding receives clicked colours without Mode=TwoWay; a colour
        /// with no swatch leaves nothing selected.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color), typeof(ColorSelector),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorSelector)d).SelectSwatch()));

        public static readonly DependencyProperty LastUsedColorsProperty = DependencyProperty.Register(
            nameof(LastUsedColors), typeof(IEnumerable<Color>), typeof(ColorSelector),
            new PropertyMetadata(null, (d, e) => ((ColorSelector)d).UpdateSwatches()));

        /// <summary>
        /// Built once, before any instance exists, so the constructor's UpdateSwatches can use it.
        /// </summary>
        private static readonly Color[] Palette = CreatePalette();
        /// <summary>
        /// Sealed templates can be shared by every ColorSelector.
        /// </summary>
        private static readonly ItemsPanelTemplate WrapPanelTemplate = CreateWrapPanelTemplate();
        private static readonly DataTemplate SwatchTemplate = CreateSwatchTemplate();

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public IEnumerable<Color> LastUsedColors
        {
            get { return (IEnumerable<Color>)GetValue(LastUsedColorsProperty); }
            set { SetValue(LastUsedColorsProperty, value); }
        }

        public ColorSelector()
        {
            ItemsPanel = WrapPanelTemplate;
            ItemTemplate = SwatchTemplate;
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
            // With LastUsedColors still null, this shows the palette alone.
            UpdateSwatches();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is SolidColorBrush brush)
            {
                // SetCurrentValue keeps a binding on SelectedColor in place, where SetValue would
                // replace it. The SelectSwatch this triggers finds the brush already selected, so
                // no further change follows.
                SetCurrentValue(SelectedColorProperty, brush.Color);
            }
        }

        /// <summary>
        /// The swatches are frozen brushes, so the item template only has to bind the item itself.
        /// </summary>
        private void UpdateSwatches()
        {
            // Distinct works on colours before they become brushes, so each colour gets one
            // swatch; e.g. three last used colours, one of them Black, give 3 + 26 - 1 = 28
            // swatches.
            ItemsSource = (LastUsedColors ?? Enumerable.Empty<Color>())
                .Concat(Palette)
                .Distinct()
                .Select(c =>
                {
                    var brush = new SolidColorBrush(c);
                    brush.Freeze();
                    return brush;
                })
                .ToList();
            // New brush objects lose the old selection, so it is looked up again by colour.
            SelectSwatch();
        }

        private void SelectSwatch()
        {
            SelectedItem = Items.OfType<SolidColorBrush>().FirstOrDefault(b => b.Color == SelectedColor);
        }

        /// <summary>
        /// Black and grey, then twelve hues once dark and once bright.
        /// </summary>
        private static Color[] CreatePalette()
        {
            var colors = new List<Color> { Colors.Black, Colors.DimGray };
            foreach (double value in new[] { 0.55, 0.9 })
            {
                // Hues 0, 30, ..., 330 give twelve per value, so the palette holds 2 + 2 × 12 = 26
                // colours.
                for (int hue = 0; hue < 360; hue += 30)
                {
                    colors.Add(ColorHelper.ColorFromHSVA(hue, 0.9, value));
                }
            }
            return colors.ToArray();
        }

        private static ItemsPanelTemplate CreateWrapPanelTemplate()
        {
            var template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            template.Seal();
            return template;
        }

        private static DataTemplate CreateSwatchTemplate()
        {
            var swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(WidthProperty, 20.0);
            swatch.SetValue(HeightProperty, 20.0);
            swatch.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            swatch.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            // An empty Binding takes the item itself, the brush, as the background.
            swatch.SetBinding(Border.BackgroundProperty, new Binding());
            var template = new DataTemplate { VisualTree = swatch };
            template.Seal();
            return template;
        }
    }
}
