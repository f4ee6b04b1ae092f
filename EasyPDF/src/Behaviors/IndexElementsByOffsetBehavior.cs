/*
 * Numbers elements by how far they sit from the host's top-left corner, counting separately within
 * each group. On every layout pass it collects all visual descendants whose IndexGroup is
 * non-empty and sorts them by the straight-line distance of their origin from the host's origin.
 * It then writes 0, 1, 2 and so on into the read-only OffsetIndex attached property, with a
 * separate counter per group. When VisibleAreaOnly is true (the default), elements that lie wholly
 * outside the host's rendered area get -1 and do not use up a number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using EasyPDF.Helpers;

namespace EasyPDF.Behaviors
{
    internal class IndexElementsByOffsetBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Read-only from outside: only this class holds the key that can write it. The default of
        /// -1 is also what off-screen elements receive.
        /// </summary>
        private static readonly DependencyPropertyKey OffsetIndexPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "OffsetIndex", typeof(int), typeof(IndexElementsByOffsetBehavior), new  UIPropertyMetadata(-1));

        public static readonly DependencyProperty OffsetIndexProperty = OffsetIndexPropertyKey.DependencyProperty;

        /// <summary>
        /// Opt-in marker. The empty default keeps an element out of indexing, and elements with the
        /// same string share one counter.
        /// </summary>
        public static readonly DependencyProperty IndexGroupProperty = DependencyProperty.RegisterAttached("IndexGroup",
            typeof(string), typeof(IndexElementsByOffsetBehavior), new UIPropertyMetadata(""));

        /// <summary>
        /// A plain property on the behavior instance rather than an attached one, so it applies to
        /// every indexed element under this host.
        /// </summary>
        public static readonly DependencyProperty VisibleAreaOnlyProperty =
            DependencyProperty.Register(nameof(VisibleAreaOnly), typeof(bool),
                typeof(IndexElementsByOffsetBehavior), new PropertyMetadata(true));

        public static int GetOffsetIndex(UIElement uiElement)
        {
            return (int) uiElement.GetValue(OffsetIndexPropertyKey.DependencyProperty);
        }

        internal static void SetOffsetIndex(UIElement uiElement, int value)
        {
            uiElement.SetValue(OffsetIndexPropertyKey, value);
        }

        public static string GetIndexGroup(UIElement uiElement)
        {
            return (string) uiElement.GetValue(IndexGroupProperty);
        }

        public static void SetIndexGroup(UIElement uiElement, string value)
        {
            uiElement.SetValue(IndexGroupProperty, value);
        }

        public bool VisibleAreaOnly
        {
            get => (bool) GetValue(VisibleAreaOnlyProperty);
            set => SetValue(VisibleAreaOnlyProperty, value);
        }

        protected override void OnAttached()
        {
            // Indexes are recomputed after every layout pass rather than on scrolling or
            // collection changes.
            AssociatedObject.LayoutUpdated += OnLayoutUpdated;
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // Sorting is by distance, not by row. An element at (100,0) has key 100, one at (0,60)
            // has key 60, so the lower element is numbered first.
            var indexables = AssociatedObject.FindVisualChildren<UIElement>()
                .Where(elem => !string.IsNullOrEmpty(GetIndexGroup(elem))).OrderBy(GetOffset)
                .ToList();

            // Maps each group name to the last index handed out in that group during this pass.
            var indexGroups = new Dictionary<string, int>();
            var renderRect = new Rect(new Point(0, 0), AssociatedObject.RenderSize);
            foreach (var uIElement in indexables)
            {
                // The element's bounds are mapped into the host's coordinates. Any overlap with
                // the host's rendered rectangle counts as visible, even a partial one.
                if (VisibleAreaOnly && !uIElement
                    .TransformToAncestor(AssociatedObject)
                    .TransformBounds(new Rect(new Point(0, 0), uIElement.RenderSize)).IntersectsWith(renderRect))
                {
                    SetOffsetIndex(uIElement, -1);
                }
                else
                {
                    var indexGroup = GetIndexGroup(uIElement);
                    // The first element of a group finds no entry, so index keeps its default of
                    // 0. For groups A, B, A in sorted order the results are 0, 0, 1.
                    if (indexGroups.TryGetValue(indexGroup, out var index))
                    {
                        indexGroups[indexGroup] = index = index + 1;
                    }
                    else
                    {
                        indexGroups[indexGroup] = index;
                    }

                    SetOffsetIndex(uIElement, index);
                }
            }
        }

        /// <summary>
        /// Returns the key boxed as object. OrderBy still compares it as a double, because the
        /// boxed values are doubles. The key is the length of the translation part of the
        /// element-to-host transform.
        /// </summary>
        private object GetOffset(UIElement uiElement)
        {
            var uiElementTransformToVisual = (MatrixTransform) uiElement.TransformToVisual(AssociatedObject);
            var offsetVector = new Vector(uiElementTransformToVisual.Matrix.OffsetX, uiElementTransformToVisual.Matrix.OffsetY);
            // We're only interested in the length of the vector from the point of origin
            return offsetVector.Length;
        }
    }
}
