// Replacement for the gong-wpf-dragdrop package (not served here): the default drop handler
// (DragDrop.DefaultDropHandler) that a drop handler can hand a drop on to; its Drop moves or copies
// dragged items between ItemsSource lists.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public class DefaultDropHandler : IDropTarget
    {
        public void DragEnter(IDropInfo dropInfo)
        {
        }

        public void DragOver(IDropInfo dropInfo)
        {
        }

        public void DragLeave(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Inserts the dragged items at InsertIndex in their order. Within one list they are always
        /// moved; between lists they are taken out of the source list when Effects is Move.
        /// Example: A B C D, dragging A to insert index 3 gives B C A D.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.TargetCollection is not IList target || dropInfo.Data is DataObject)
            {
                return;
            }

            var items = DragDrop.DraggedItems(dropInfo.Data);
            var insertIndex = dropInfo.InsertIndex;
            var source = dropInfo.DragInfo?.SourceCollection as IList;
            var sameList = ReferenceEquals(source, target);
            if (source != null && (sameList || dropInfo.Effects == DragDropEffects.Move))
            {
                foreach (var item in items)
                {
                    var index = source.IndexOf(item);
                    if (sameList && index >= 0 && index < insertIndex)
                    {
                        insertIndex--;
                    }

                    source.Remove(item);
                }
            }

            foreach (var item in items)
            {
                target.Insert(insertIndex++, item);
            }
        }

        public void DropHint(IDropHintInfo dropHintInfo)
        {
        }
    }
}
