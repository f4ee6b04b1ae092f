using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Holds helper methods for <see cref="EasyPDF.Behaviours.CustomDragDropHandler{T}.DragOver"/>
    /// </summary>
    internal static class DragDropHelper
    {
        /// <summary>
        /// This helper retrieves the items from <see cref="System.Windows.DragEventArgs"/> / <see cref="GongSolutions.Wpf.DragDrop.DropInfo"/>.
        /// <paramref name="data"/>. It returns <c>true</c> if the dragged DataObject can be casted to
        /// <see cref="IEnumerable"/> or if it can be casted to <typeparamref name="T"/>.
        /// Otherwise it returns <c>false</c>.So we don't handle anything else than those two types in
        /// our droptarget.
        /// </summary>
        /// <typeparam name="T">the type of items to be dropped</typeparam>
        /// <param name="data">the dragged data object from the drag event</param>
        /// <param name="items">out parameter that holds the dragged items as IEnumerable<typeparamref name="T"/></param>
        /// <returns>
        /// <c>true</c> if the dragged data object can be casted to a collection of <see cref="T"/> or
        /// if it can be casted to <see cref="T"/>, <c>false</c> else.
        /// </returns>
        public static bool GetDataAsEnumerable<T>(object data, out IEnumerable<T> items) {
            // A string is enumerable as characters, so it is treated as a single item.
            if (data is IEnumerable enumerable && !(data is string))
            {
                items = enumerable.OfType<T>();
            }
            else
            {
                // A single object counts as one item when it is of type T.
                items = Enumerable.Repeat(data, 1).OfType<T>();
            }

            // Returns false when nothing of type T was dragged, so the drop target turns the drop
            // away.
            return items.Any();
        }
    }
}
