/*
 * Scrolls the attached element into view when its data context, if that context is an IRevealable,
 * raises RevelationRequested. The subscription follows DataContext: on each change the handler
 * moves from the old view model to the new one, and it is dropped when the new context is not an
 * IRevealable.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using EasyPDF.Interfaces;

namespace EasyPDF.Behaviors
{
    internal class RevealOnRequestBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Kept so the handler can be removed from this view model when the data context changes.
        /// </summary>
        private IRevealable _revealableVM;

        protected override void OnAttached()
        {
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing first stops a previous view model from still scrolling this element.
            if (_revealableVM != null)
            {
                _revealableVM.RevelationRequested -= OnRevelationRequested;
            }

            _revealableVM = AssociatedObject.DataContext as IRevealable;

            if (_revealableVM != null)
            {
                _revealableVM.RevelationRequested += OnRevelationRequested;
            }
        }

        private void OnRevelationRequested(object sender, System.EventArgs e)
        {
            // Queued at Background priority so it runs after pending input, layout and render
            // work, when the element's position is settled.
            Dispatcher.InvokeAsync(() => AssociatedObject.BringIntoView(), System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
