// Replacement for the gong-wpf-dragdrop package (not served here): the adorner a drop handler can
// ask for while it accepts a drag.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DropTargetAdorners
    {
        /// <summary>
        /// A line between the items where the dragged items will be inserted.
        /// </summary>
        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    internal sealed class DropTargetInsertionAdorner : Adorner
    {
        private static readonly Pen LinePen = CreatePen();

        private readonly DropInfo _dropInfo;

        public DropTargetInsertionAdorner(DropInfo dropInfo)
            : base(dropInfo.VisualTarget)
        {
            _dropInfo = dropInfo;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Draws nothing over a target without items.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_dropInfo.InsertLineStart != _dropInfo.InsertLineEnd)
            {
                drawingContext.DrawLine(LinePen, _dropInfo.InsertLineStart, _dropInfo.InsertLineEnd);
            }
        }

        private static Pen CreatePen()
        {
            var pen = new Pen(SystemColors.HighlightBrush, 2);
            pen.Freeze();
            return pen;
        }
    }
}
