// Replacement for the gong-wpf-dragdrop package (not served here): what a drop handler is told
// about a drag over its element.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    internal sealed class DragInfo : IDragInfo
    {
        public DragInfo(ItemsControl source, object data)
        {
            VisualSource = source;
            SourceCollection = source.ItemsSource;
            Data = data;
        }

        public IEnumerable SourceCollection { get; }

        public UIElement VisualSource { get; }

        public object Data { get; }
    }

    internal sealed class DropHintInfo : IDropHintInfo
    {
        public DropHintInfo(IDragInfo dragInfo)
        {
            DragInfo = dragInfo;
        }

        public IDragInfo DragInfo { get; }
    }

    internal sealed class DropInfo : IDropInfo
    {
        /// <summary>
        /// For an ItemsControl target, finds the realized item container nearest to the mouse
        /// (distance 0 when the mouse is on it); its half under the mouse, along the direction the
        /// items panel stacks them, gives the insert index and the insertion line.
        /// </summary>
        public DropInfo(UIElement visualTarget, DragEventArgs e, DragInfo dragInfo, object data)
        {
            VisualTarget = visualTarget;
            DragInfo = dragInfo;
            Data = data;
            KeyStates = e.KeyStates;

            if (visualTarget is not ItemsControl itemsControl)
            {
                return;
            }

            TargetCollection = itemsControl.ItemsSource;
            InsertIndex = itemsControl.Items.Count;
            var position = e.GetPosition(itemsControl);
            var nearest = double.MaxValue;
            for (var i = 0; i < itemsControl.Items.Count; i++)
            {
                if (itemsControl.ItemContainerGenerator.ContainerFromIndex(i) is not UIElement container || !container.IsVisible)
                {
                    continue;
                }

                var bounds = container.TransformToAncestor(itemsControl).TransformBounds(new Rect(container.RenderSize));
                var dx = Math.Max(0, Math.Max(bounds.Left - position.X, position.X - bounds.Right));
                var dy = Math.Max(0, Math.Max(bounds.Top - position.Y, position.Y - bounds.Bottom));
                if (dx * dx + dy * dy >= nearest)
                {
                    continue;
                }

                nearest = dx * dx + dy * dy;
                TargetItem = itemsControl.Items[i];
                var vertical = StacksVertically(container);
                var after = vertical ? position.Y > bounds.Top + bounds.Height / 2 : position.X > bounds.Left + bounds.Width / 2;
                InsertIndex = after ? i + 1 : i;
                if (vertical)
                {
                    var y = after ? bounds.Bottom : bounds.Top;
                    InsertLineStart = new Point(bounds.Left, y);
                    InsertLineEnd = new Point(bounds.Right, y);
                }
                else
                {
                    var x = after ? bounds.Right : bounds.Left;
                    InsertLineStart = new Point(x, bounds.Top);
                    InsertLineEnd = new Point(x, bounds.Bottom);
                }
            }
        }

        public object Data { get; }

        public object TargetItem { get; }

        public IEnumerable TargetCollection { get; }

        public int InsertIndex { get; }

        public DragDropKeyStates KeyStates { get; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }

        public IDragInfo DragInfo { get; }

        /// <summary>
        /// The element marked as drop target.
        /// </summary>
        public UIElement VisualTarget { get; }

        /// <summary>
        /// Ends of the line between the items at InsertIndex - 1 and InsertIndex, in
        /// <see cref="VisualTarget"/> coordinates; equal when there is no item.
        /// </summary>
        public Point InsertLineStart { get; }

        public Point InsertLineEnd { get; }

        /// <summary>
        /// Unknown panels (Grid, Canvas, ...) count as vertical.
        /// </summary>
        private static bool StacksVertically(DependencyObject container)
        {
            switch (VisualTreeHelper.GetParent(container))
            {
                case StackPanel panel:
                    return panel.Orientation == Orientation.Vertical;
                case VirtualizingStackPanel panel:
                    return panel.Orientation == Orientation.Vertical;
                case WrapPanel panel:
                    return panel.Orientation == Orientation.Vertical;
                default:
                    return true;
            }
        }
    }
}
