/*
 * Extension methods for walking WPF trees. GetLogicalRoot climbs logical parents while each parent
 * is of type T and returns the highest one reached. FindVisualChildren gathers every visual
 * descendant of type T into one list shared through the recursion.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasyPDF.Helpers
{
    public static class TreeHelper
    {
        public static T GetLogicalRoot<T>(this T current) where T : DependencyObject
        {
            // Climbing stops at the first parent that is not a T. The result is the top of an
            // unbroken chain of T ancestors, or current itself.
            if (LogicalTreeHelper.GetParent(current) is T parent)
            {
                return GetLogicalRoot(parent);
            }

            return current;
        }

        public static List<T> FindVisualChildren<T>(this DependencyObject obj) where T : DependencyObject
        {
            var matches = new List<T>();

            return FindVisualChildren(obj, matches);
        }

        private static List<T> FindVisualChildren<T>(DependencyObject obj, List<T> matches) where T : DependencyObject
        {
            // Each match is added before its own descendants, so the list is in depth-first
            // pre-order. The starting object itself is never included.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child is T match)
                {
                    matches.Add(match);
                }

                FindVisualChildren(child, matches);
            }

            return matches;
        }
    }
}
