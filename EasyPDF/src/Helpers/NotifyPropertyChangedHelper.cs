using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Binding support helper. For e.g. <see cref="IAvailableViewModel"/>.
    /// </summary>
    public static class NotifyPropertyChangedHelper
    {
        /// <summary>
        /// To be used in setters as one-liner to property updating and event invocation.
        /// </summary>
        /// <param name="npc"><see cref="INotifyPropertyChanged"/> instance</param>
        /// <param name="storage">value store</param>
        /// <param name="value">new value</param>
        /// <param name="eventHandler"><see cref="INotifyPropertyChanged.PropertyChanged"/></param>
        /// <param name="name">leave empty (CallerMemberName)</param>
        /// <returns>true if value changed</returns>
        public static bool SetProperty<T>(this INotifyPropertyChanged npc, ref T storage, T value, PropertyChangedEventHandler eventHandler, [CallerMemberName] string name = null)
        {
            // Equal values raise no event and return false, which keeps bindings from updating in
            // a loop.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            npc.InvokePropertyChanged(eventHandler, name);
            return true;
        }

        /// <summary>
        /// Shorthand to invoke the property changed event.
        /// </summary>
        /// <param name="npc"><see cref="INotifyPropertyChanged"/> instance</param>
        /// <param name="eventHandler"><see cref="INotifyPropertyChanged.PropertyChanged"/> event</param>
        /// <param name="propertyName">leave empty (CallerMemberName)</param>
        public static void InvokePropertyChanged(this INotifyPropertyChanged npc, PropertyChangedEventHandler eventHandler,
            [CallerMemberName] string propertyName = null)
        {
            // The handler is passed in because an event can only be read inside its own class.
            eventHandler?.Invoke(npc, new PropertyChangedEventArgs(propertyName));
        }
    }
}
