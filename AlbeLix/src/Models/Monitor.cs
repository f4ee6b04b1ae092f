/*
 * Describes one display: WPF rectangles for full bounds and working area, a name, a primary flag
 * and four edge values, all set by the constructor and mutable afterward.
 */
using System.Windows;

namespace AlbeLix.Models
{
    public class Monitor
    {
        public Monitor(Rect bounds, Rect workingArea, string name, bool isPrimary, double left, double right, double top, double bottom)
        {
            Name = name;
            IsPrimary = isPrimary;
            Bounds = bounds;
            WorkingArea = workingArea;
            // Edge values are stored as passed, independent of Bounds.
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }
        public Rect Bounds { get; set; }
        public Rect WorkingArea { get; set; }
        public string Name { get; set; }
        public bool IsPrimary { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }
}
