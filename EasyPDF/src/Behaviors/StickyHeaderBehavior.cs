/*
 * Pins the header of the topmost visible HeaderedContentControl to the top of a ScrollViewer while
 * its content scrolls underneath. On each layout pass it finds the first visible item and orders
 * all headers from top to bottom. It then either gives that item's header a TranslateTransform
 * that cancels its upward offset, or removes the transform once the next header comes within one
 * header height of the top. The read-only IsSticky attached property reports whether a header is
 * currently shifted.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using EasyPDF.Helpers;
using Matrix = System.Windows.Media.Matrix;

namespace EasyPDF.Behaviors
{
    public class StickyHeaderBehavior : Behavior<ScrollViewer>
    {
        private static readonly DependencyPropertyKey IsStickyPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsSticky",
            typeof(bool), typeof(StickyHeaderBehavior), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsStickyProperty = IsStickyPropertyKey.DependencyProperty;

        protected override void OnAttached()
        {
            AssociatedObject.LayoutUpdated += OnLayoutUpdated;
        }

        public static bool GetIsSticky(UIElement uiElement)
        {
            return (bool)uiElement.GetValue(IsStickyProperty);
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            var firstVisibleItem = GetFirstVisibleItem<HeaderedContentControl>();

            if (firstVisibleItem == null)
            {
                return;
            }

            // Sorted top to bottom so the entry after the first visible header is the next header
            // down.
            var headers = AssociatedObject.FindVisualChildren<HeaderedContentControl>().Select(hcc => (UIElement) hcc.Header)
                .OrderBy(GetYOffset).ToList();

            UIElement nextHeader = null;

            var firstVisibleHeader = firstVisibleItem.Header as UIElement;
            // GetYOffset includes the current render transform, so a shifted header reports its
            // shifted position.
            var firstVisibleHeaderYOffset = GetYOffset(firstVisibleHeader);
            // -1 stands for no next header and sends control to the pinning branch.
            double nextHeaderYOffset = -1;
            var firstVisibleHeaderTransformOffset = (firstVisibleHeader.RenderTransform as TranslateTransform)?.Y ?? 0;
            // This comes to minus the header's laid-out offset, which is the shift needed to put
            // it at the top edge. For a header laid out at -40: with no transform deltaY is 40.
            // Once shifted, the offset is 0 and the transform is 40, so deltaY stays 40 and the
            // pass is stable.
            var deltaY = firstVisibleHeaderTransformOffset - firstVisibleHeaderYOffset;

            var firstVisibleHeaderIndex = headers.IndexOf(firstVisibleHeader);
            if (firstVisibleHeaderIndex + 1 < headers.Count)
            {
                nextHeader = headers.ElementAt(firstVisibleHeaderIndex + 1);
                nextHeaderYOffset = GetYOffset(nextHeader);
            }

            if (deltaY != 0)
            {
                // The header is pinned when there is no next header or the next one is still more
                // than a header height down. With a 30-high header and the next header at 25, the
                // transform is removed and the header scrolls away.
                if (nextHeaderYOffset < 0 || nextHeaderYOffset > firstVisibleHeader.DesiredSize.Height)
                {
                    if (!(firstVisibleHeader.RenderTransform is TranslateTransform))
                    {
                        firstVisibleHeader.RenderTransform = new TranslateTransform();
                    }

                    ((TranslateTransform) firstVisibleHeader.RenderTransform).Y = deltaY;
                }
                else
                {
                    firstVisibleHeader.RenderTransform = null;
                }
            }
            else
            {
                // A deltaY of zero means the header already sits at the top, so no shift is kept.
                firstVisibleHeader.RenderTransform = null;
            }

            // Sticky only while a non-zero shift remains after the steps above.
            var isSticky = ((firstVisibleHeader.RenderTransform as TranslateTransform)?.Y ?? 0) != 0d;
            firstVisibleHeader.SetValue(IsStickyPropertyKey, isSticky);

            if (nextHeader != null)
            {
                // The next header is reset so that a shift left over from an earlier pass does not
                // persist.
                nextHeader.RenderTransform = null;
                nextHeader.SetValue(IsStickyPropertyKey, false);
            }
        }

        /// <summary>
        /// Picks the item whose bottom edge (top offset plus desired height) is at or below the
        /// viewport top and closest to it. For bottoms of -20, 15 and 200 it returns the item at
        /// 15. On a tie the later item wins, and it returns null when every item is above the top.
        /// </summary>
        private T GetFirstVisibleItem<T>() where T : UIElement
        {
            var minOffset = double.MaxValue;
            T firstItem = default;
            foreach (var item in AssociatedObject.FindVisualChildren<T>())
            {
                var offset = GetYOffset(item) + item.DesiredSize.Height;
                if (offset < 0 || Math.Abs(offset) > Math.Abs(minOffset))
                {
                    continue;
                }

                minOffset = offset;
                firstItem = item;
            }

            return firstItem;
        }

        /// <summary>
        /// The vertical translation of the element relative to the ScrollViewer, including render
        /// transforms on the path between them.
        /// </summary>
        private double GetYOffset(UIElement uiElement)
        {
            var uiElementTransformToVisual = (MatrixTransform) uiElement.TransformToVisual(AssociatedObject);

            return uiElementTransformToVisual.Matrix.OffsetY;
        }
    }
}
