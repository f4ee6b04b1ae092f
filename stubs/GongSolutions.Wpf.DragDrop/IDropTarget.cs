// Replacement for the gong-wpf-dragdrop package (not served here): the interfaces a drop handler
// implements and receives.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Decides about and carries out drops on an element marked with
    /// <see cref="DragDrop.IsDropTargetProperty"/>.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Called when a drag enters the element, after <see cref="DropHint"/>.
        /// </summary>
        void DragEnter(IDropInfo dropInfo);

        /// <summary>
        /// Called while the drag moves over the element, and once more right before
        /// <see cref="Drop"/>: setting <see cref="IDropInfo.Effects"/> to anything but None accepts
        /// the drag; leaving it None refuses it. The innermost drop target under the mouse decides;
        /// enclosing drop targets are not asked.
        /// </summary>
        void DragOver(IDropInfo dropInfo);

        void DragLeave(IDropInfo dropInfo);

        /// <summary>
        /// Called when an accepted drag is dropped; Effects holds what DragOver set.
        /// </summary>
        void Drop(IDropInfo dropInfo);

        /// <summary>
        /// Called when a drag enters the element, with what is being dragged.
        /// </summary>
        void DropHint(IDropHintInfo dropHintInfo);
    }

    public interface IDropInfo
    {
        /// <summary>
        /// The dragged item, a list of the dragged items when several selected items are dragged,
        /// or the <see cref="DataObject"/> of a drag from outside (e.g. files).
        /// </summary>
        object Data { get; }

        /// <summary>
        /// The item of the target ItemsControl nearest to the mouse; null when it has none.
        /// </summary>
        object TargetItem { get; }

        /// <summary>
        /// ItemsSource of the target when it is an ItemsControl; null otherwise.
        /// </summary>
        IEnumerable TargetCollection { get; }

        /// <summary>
        /// Index before the target item, or after it when the mouse is on its second half.
        /// </summary>
        int InsertIndex { get; }

        DragDropKeyStates KeyStates { get; }

        /// <summary>
        /// None until the handler sets it; handed back to WPF as the drag's effect.
        /// </summary>
        DragDropEffects Effects { get; set; }

        /// <summary>
        /// Adorner type shown on the target while the drag is accepted, e.g.
        /// <see cref="DropTargetAdorners.Insert"/>; null shows nothing.
        /// </summary>
        Type DropTargetAdorner { get; set; }

        /// <summary>
        /// The drag started by this library; null for a drag from outside.
        /// </summary>
        IDragInfo DragInfo { get; }
    }

    public interface IDragInfo
    {
        /// <summary>
        /// ItemsSource of the ItemsControl the drag started from.
        /// </summary>
        IEnumerable SourceCollection { get; }

        /// <summary>
        /// The ItemsControl the drag started from.
        /// </summary>
        UIElement VisualSource { get; }
    }

    public interface IDropHintInfo
    {
        /// <summary>
        /// The drag started by this library; null for a drag from outside.
        /// </summary>
        IDragInfo DragInfo { get; }
    }
}
