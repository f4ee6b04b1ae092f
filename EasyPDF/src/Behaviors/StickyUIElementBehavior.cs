/*
 * Keeps bottom-aligned elements flagged with KeepVisibleWithinParent on screen at the bottom edge
 * of a ScrollViewer while their parent extends below it. On each layout pass it collects visible,
 * bottom-aligned, flagged FrameworkElement descendants ordered by bottom edge. For each, it
 * compares the element's and its parent's bottoms with the viewport height and lifts the element
 * with a TranslateTransform. This happens only while the parent runs past the bottom and enough of
 * the parent is visible to hold the element. Otherwise the transform is removed. The read-only
 * IsPinned property reports whether a lift is in effect.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using EasyPDF.Helpers;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace EasyPDF.Behaviors
{
    internal class StickyUIElementBehavior : Behavior<ScrollViewer>
    {
        /// <summary>
        /// Opt-in flag. An element is handled only if it is also Visible and has
        /// VerticalAlignment.Bottom.
        /// </summary>
        public static readonly DependencyProperty KeepVisibleWithinParentProperty = DependencyProperty.RegisterAttached(
            "KeepVisibleWithinParent", typeof(bool), typeof(StickyUIElementBehavior), new UIPropertyMetadata(false));

        private static readonly DependencyPropertyKey IsPinnedPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsPinned",
            typeof(bool), typeof(StickyUIElementBehavior), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsPinnedProperty = IsPinnedPropertyKey.DependencyProperty;

        protected override void OnAttached()
        {
            AssociatedObject.LayoutUpdated += OnLayoutUpdated;
        }

        public static bool GetKeepVisibleWithinParent(UIElement uiElement)
        {
            return (bool)uiElement.GetValue(KeepVisibleWithinParentProperty);
        }

        public static void SetKeepVisibleWithinParent(UIElement uiElement, bool value)
        {
            uiElement.SetValue(KeepVisibleWithinParentProperty, value);
        }

        public static bool GetIsPinned(UIElement uiElement)
        {
            return (bool)uiElement.GetValue(IsPinnedProperty);
        }

        internal static void SetIsPinned(UIElement uiElement, bool value)
        {
            uiElement.SetValue(IsPinnedPropertyKey, value);
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // All three conditions must hold, and the list is ordered by each element's bottom
            // edge.
            var elements = AssociatedObject.FindVisualChildren<FrameworkElement>()
                .Where(elem => elem.Visibility == Visibility.Visible && GetKeepVisibleWithinParent(elem) && elem.VerticalAlignment == VerticalAlignment.Bottom).OrderBy(GetElementBottomY)
                .ToList();

            var scrollViewerRenderHeight = AssociatedObject.RenderSize.Height;

            foreach (var stickyUIElement in elements)
            {
                // The logical parent is used for the containment checks, so any element without a
                // FrameworkElement parent throws and ends the whole pass.
                if (!(stickyUIElement.Parent is FrameworkElement))
                {
                    throw new InvalidOperationException("Parent of sticky UIElement must be FrameworkElement!");
                }

                // Get the current vertical offset applied to the sticky UIElement
                var yUnOffset = (stickyUIElement.RenderTransform as TranslateTransform)?.Y ?? 0;
                // Compute the vertical offset that would be needed to keep the sticky UIElement in a sticky position
                var yOffsetNeeded = GetElementBottomY(stickyUIElement) - yUnOffset;
                // The parent's bottom edge in viewport coordinates, including its own transforms.
                var parentYOffsetNeeded = GetElementBottomY((FrameworkElement) stickyUIElement.Parent);

                // Negative when the untransformed element ends below the viewport. With a height
                // of 500 and a laid-out bottom of 620 this is -120, which shifts the element up
                // 120 so its bottom sits at 500.
                var liftAmount = scrollViewerRenderHeight - yOffsetNeeded;
                var parentLiftAmount = scrollViewerRenderHeight - parentYOffsetNeeded;

                // The room the element needs inside the visible part of its parent.
                var uiElementHeightAndMargin = stickyUIElement.ActualHeight + stickyUIElement.Margin.Bottom;

                var parentVisibleHeight = ElementVisibleHeight((FrameworkElement) stickyUIElement.Parent);

                // The lift applies only while the parent's bottom is below the viewport and more
                // of the parent is visible than the element needs. When the parent's bottom
                // scrolls into view, the element returns to its laid-out position.
                if (parentLiftAmount < 0 && parentVisibleHeight > uiElementHeightAndMargin)
                {
                    if (liftAmount < 0)
                    {
                        if (!(stickyUIElement.RenderTransform is TranslateTransform))
                        {
                            stickyUIElement.RenderTransform = new TranslateTransform();
                        }

                        ((TranslateTransform) stickyUIElement.RenderTransform).Y = liftAmount;
                    }

                    // Re-read after the possible change, so IsPinned reflects the transform
                    // actually applied.
                    yUnOffset = (stickyUIElement.RenderTransform as TranslateTransform)?.Y ?? 0;
                    SetIsPinned(stickyUIElement, yUnOffset != 0d);
                }
                else
                {
                    stickyUIElement.RenderTransform = null;
                    SetIsPinned(stickyUIElement, false);
                }
            }
        }

        /// <summary>
        /// Height of the part of the element inside the viewport. With no overlap, Rect.Intersect
        /// yields Rect.Empty, whose height is negative infinity, so the comparison in the caller
        /// fails.
        /// </summary>
        private double ElementVisibleHeight(FrameworkElement element)
        {
            var elementRect =
                element.TransformToAncestor(AssociatedObject).TransformBounds(
                    new Rect(new Point(0, 0), element.RenderSize));

            var renderRect = new Rect(new Point(0, 0), AssociatedObject.RenderSize);
            elementRect.Intersect(renderRect);
            return elementRect.Height;
        }

        /// <summary>
        /// DesiredSize includes margins, so the result is the bottom of the element's margin box in
        /// viewport coordinates.
        /// </summary>
        private double GetElementBottomY(FrameworkElement element)
        {
            var uiElementTransformToVisual = (MatrixTransform) element.TransformToVisual(AssociatedObject);

            return uiElementTransformToVisual.Matrix.OffsetY + element.DesiredSize.Height;
        }
    }
}
