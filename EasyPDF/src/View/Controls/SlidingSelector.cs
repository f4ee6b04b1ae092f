/*
 * ListBox that lays its items out in one horizontal row through a StackPanel items panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyPDF.View.Controls
{
    /// <summary>
    /// Selector whose items sit side by side; clicking an item selects it.
    /// </summary>
    public class SlidingSelector : ListBox
    {
        /// <summary>
        /// One sealed template, built once and shared by every instance.
        /// </summary>
        private static readonly ItemsPanelTemplate HorizontalPanel = CreateHorizontalPanel();

        public SlidingSelector()
        {
            ItemsPanel = HorizontalPanel;
        }

        private static ItemsPanelTemplate CreateHorizontalPanel()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            // Horizontal orientation places the items side by side; a StackPanel does not wrap.
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            return template;
        }
    }
}
