// Replacement for the gong-wpf-dragdrop package (not served here): the attached properties that
// make an ItemsControl a drag source and an element a drop target, and the event handling behind
// them. XAML: xmlns:dd="clr-namespace:GongSolutions.Wpf.DragDrop;assembly=GongSolutions.Wpf.DragDrop",
// then dd:DragDrop.IsDragSource="True" dd:DragDrop.IsDropTarget="True" dd:DragDrop.DropHandler="{Binding}".
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        /// <summary>
        /// On an ItemsControl: pressing on an item container and moving the mouse beyond the
        /// system drag distance drags the item, or all selected items of a ListBox when the item
        /// is one of several selected. Presses inside a text box or scroll bar start no drag.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        /// <summary>
        /// On any element: drags over it are handed to its drop handler. With nested drop targets
        /// the innermost one under the mouse gets the drag.
        /// </summary>
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        /// <summary>
        /// The drop handler of a drop target; every drop target sets one.
        /// </summary>
        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

        // Marks the data objects of drags started here; the dragged data itself stays in
        // _dragInfo while DoDragDrop runs.
        private const string DragFormat = "GongSolutions.Wpf.DragDrop";

        private static PendingDrag _pendingDrag;
        private static DragInfo _dragInfo;
        private static Adorner _adorner;

        /// <summary>
        /// Moves or copies the dragged items into the target's ItemsSource, for drop handlers that
        /// hand a drop on to it.
        /// </summary>
        public static IDropTarget DefaultDropHandler { get; } = new global::GongSolutions.Wpf.DragDrop.DefaultDropHandler();

        public static bool GetIsDragSource(UIElement target) => (bool) target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool) target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget) target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement) d;
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
            if ((bool) e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
                element.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement) d;
            element.AllowDrop = (bool) e.NewValue;
            element.DragEnter -= DropTarget_DragEnter;
            element.DragOver -= DropTarget_DragOver;
            element.DragLeave -= DropTarget_DragLeave;
            element.Drop -= DropTarget_Drop;
            if ((bool) e.NewValue)
            {
                element.DragEnter += DropTarget_DragEnter;
                element.DragOver += DropTarget_DragOver;
                element.DragLeave += DropTarget_DragLeave;
                element.Drop += DropTarget_Drop;
            }
        }

        /// <summary>
        /// The press is a tunnelling event, so nested drag sources see it outermost first and the
        /// innermost one that finds an item container under the mouse wins.
        /// </summary>
        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var itemsControl = (ItemsControl) sender;
            var container = FindItemContainer(itemsControl, e.OriginalSource as DependencyObject);
            if (container == null)
            {
                return;
            }

            _pendingDrag = new PendingDrag(itemsControl, itemsControl.ItemContainerGenerator.ItemFromContainer(container), e.GetPosition(itemsControl));

            // A plain press on one of several selected items would select it alone and so lose the
            // selection to drag; that is put off until the button is released without a drag.
            if (itemsControl is ListBox listBox && listBox.SelectedItems.Count > 1
                && listBox.SelectedItems.Contains(_pendingDrag.Item) && Keyboard.Modifiers == ModifierKeys.None && e.ClickCount == 1)
            {
                _pendingDrag.SelectOnRelease = true;
                e.Handled = true;
            }
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var pending = _pendingDrag;
            if (pending == null)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _pendingDrag = null;
                return;
            }

            var moved = e.GetPosition(pending.Source) - pending.Start;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            _pendingDrag = null;
            var data = pending.Source is ListBox listBox && listBox.SelectedItems.Count > 1 && listBox.SelectedItems.Contains(pending.Item)
                ? listBox.SelectedItems.Cast<object>().ToList()
                : pending.Item;
            _dragInfo = new DragInfo(pending.Source, data);
            try
            {
                System.Windows.DragDrop.DoDragDrop(pending.Source, new DataObject(DragFormat, string.Empty), DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                _dragInfo = null;
                ShowAdorner(null);
            }
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var pending = _pendingDrag;
            _pendingDrag = null;
            if (pending?.SelectOnRelease == true)
            {
                var listBox = (ListBox) pending.Source;
                if (listBox.SelectionMode == SelectionMode.Multiple)
                {
                    // A click in a multiple-selection list toggles the item.
                    listBox.SelectedItems.Remove(pending.Item);
                    return;
                }

                listBox.SelectedItems.Clear();
                listBox.SelectedItems.Add(pending.Item);
            }
        }

        /// <summary>
        /// The source side of a move into another collection: the dragged items that the drop put
        /// into the target (<paramref name="arriving"/> are those not in it before) are taken out of
        /// the source collection; items it skipped, or all of them when it was cancelled, stay.
        /// </summary>
        private static void RemoveMovedItems(IDropInfo dropInfo, System.Collections.Generic.List<object> arriving)
        {
            if (dropInfo.Effects != DragDropEffects.Move || dropInfo.DragInfo.SourceCollection is not System.Collections.IList source)
            {
                return;
            }

            foreach (var item in arriving.Where(i => dropInfo.TargetCollection.Cast<object>().Contains(i)))
            {
                source.Remove(item);
            }
        }

        private static void DropTarget_DragEnter(object sender, DragEventArgs e)
        {
            var dropInfo = CreateDropInfo(sender, e);
            var handler = GetHandler(sender);
            handler.DropHint(new DropHintInfo(dropInfo.DragInfo));
            handler.DragEnter(dropInfo);
            handler.DragOver(dropInfo);
            Answer(e, dropInfo, true);
        }

        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            var dropInfo = CreateDropInfo(sender, e);
            GetHandler(sender).DragOver(dropInfo);
            Answer(e, dropInfo, true);
        }

        private static void DropTarget_DragLeave(object sender, DragEventArgs e)
        {
            var dropInfo = CreateDropInfo(sender, e);
            GetHandler(sender).DragLeave(dropInfo);
            Answer(e, dropInfo, false);
        }

        /// <summary>
        /// DragOver runs once more first, so Drop sees the effects for exactly this position and
        /// these keys; a refused drag is not dropped. For items dragged from here into another
        /// collection, the moved ones leave the source once the handler's work is over, also work
        /// it awaits (e.g. a question to the user), not right after the drop.
        /// </summary>
        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            var dropInfo = CreateDropInfo(sender, e);
            var handler = GetHandler(sender);
            handler.DragOver(dropInfo);
            if (dropInfo.Effects != DragDropEffects.None)
            {
                if (dropInfo.Effects == DragDropEffects.Move && dropInfo.DragInfo is DragInfo dragInfo
                    && dropInfo.TargetCollection is System.Collections.IEnumerable target && !ReferenceEquals(target, dragInfo.SourceCollection))
                {
                    var arriving = DraggedItems(dragInfo.Data).Where(i => !target.Cast<object>().Contains(i)).ToList();
                    DropHandling.Run(() => handler.Drop(dropInfo), () => RemoveMovedItems(dropInfo, arriving));
                }
                else
                {
                    handler.Drop(dropInfo);
                }
            }

            Answer(e, dropInfo, false);
        }

        /// <summary>
        /// The dragged items: the list of a multiple drag, or the single item.
        /// </summary>
        internal static System.Collections.Generic.List<object> DraggedItems(object data)
        {
            return data is System.Collections.IEnumerable many && data is not string
                ? many.Cast<object>().ToList()
                : new System.Collections.Generic.List<object> { data };
        }

        /// <summary>
        /// A drag started here carries its items; a drag from outside carries its DataObject.
        /// </summary>
        private static DropInfo CreateDropInfo(object sender, DragEventArgs e)
        {
            var dragInfo = _dragInfo != null && e.Data.GetDataPresent(DragFormat) ? _dragInfo : null;
            var data = dragInfo != null ? dragInfo.Data : e.Data as DataObject ?? new DataObject(e.Data);
            return new DropInfo((UIElement) sender, e, dragInfo, data);
        }

        private static IDropTarget GetHandler(object sender)
        {
            return GetDropHandler((UIElement) sender);
        }

        private static void Answer(DragEventArgs e, DropInfo dropInfo, bool showAdorner)
        {
            e.Effects = dropInfo.Effects;
            e.Handled = true;
            ShowAdorner(showAdorner && dropInfo.Effects != DragDropEffects.None ? dropInfo : null);
        }

        /// <summary>
        /// At most one adorner exists: the one of the drop target the mouse is over.
        /// </summary>
        private static void ShowAdorner(DropInfo dropInfo)
        {
            if (_adorner != null)
            {
                AdornerLayer.GetAdornerLayer(_adorner.AdornedElement)?.Remove(_adorner);
                _adorner = null;
            }

            var layer = dropInfo?.DropTargetAdorner == null ? null : AdornerLayer.GetAdornerLayer(dropInfo.VisualTarget);
            if (layer != null)
            {
                _adorner = (Adorner) Activator.CreateInstance(dropInfo.DropTargetAdorner, dropInfo);
                layer.Add(_adorner);
            }
        }

        /// <summary>
        /// Walks from the pressed element up to the ItemsControl; null when the press is on no item
        /// container of it, or inside a text box or scroll bar.
        /// </summary>
        private static DependencyObject FindItemContainer(ItemsControl itemsControl, DependencyObject element)
        {
            DependencyObject container = null;
            for (var d = element; d != null && d != itemsControl; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
            {
                if (d is TextBoxBase || d is ScrollBar)
                {
                    return null;
                }

                if (container == null && ItemsControl.ItemsControlFromItemContainer(d) == itemsControl)
                {
                    container = d;
                }
            }

            return container;
        }

        /// <summary>
        /// The SynchronizationContext while a drop handler runs. An async void method (the drop
        /// handlers are async void, or run async void lambdas) reports its start and end to the
        /// context current when it starts, so this one knows when the handler has returned and
        /// all the async void work it started has ended, e.g. after the user answered a question
        /// the handler awaits; then done runs. Posted continuations go to the outer context.
        /// </summary>
        private sealed class DropHandling : SynchronizationContext
        {
            private readonly SynchronizationContext _outer = Current;
            private Action _done;
            private int _running = 1;

            public static void Run(Action drop, Action done)
            {
                var handling = new DropHandling { _done = done };
                SetSynchronizationContext(handling);
                try
                {
                    drop();
                }
                finally
                {
                    SetSynchronizationContext(handling._outer);
                    handling.OperationCompleted();
                }
            }

            public override void Post(SendOrPostCallback d, object state) => _outer.Post(d, state);

            public override void OperationStarted() => _running++;

            public override void OperationCompleted()
            {
                if (--_running == 0)
                {
                    _done();
                }
            }
        }

        private sealed class PendingDrag
        {
            public PendingDrag(ItemsControl source, object item, Point start)
            {
                Source = source;
                Item = item;
                Start = start;
            }

            public ItemsControl Source { get; }

            public object Item { get; }

            public Point Start { get; }

            public bool SelectOnRelease { get; set; }
        }
    }
}
