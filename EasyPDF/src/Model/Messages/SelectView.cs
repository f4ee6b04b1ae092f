using EasyPDF.Model.Enums;

namespace EasyPDF.Model.Messages
{
    /// <summary>
    /// Request to select and show a view.
    /// </summary>
    internal class SelectView
    {
        /// <summary>
        /// view to show
        /// </summary>
        public AvailableView View { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view">view to show</param>
        public SelectView(AvailableView view)
        {
            // The view is fixed when the message is created, so a receiver cannot change it.
            View = view;
        }
    }
}
