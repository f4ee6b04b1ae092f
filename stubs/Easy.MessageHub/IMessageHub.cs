// Replacement for the Easy.MessageHub package (not served here): the hub's interface, holding only
// the members EasyPDF calls.
using System;

namespace Easy.MessageHub
{
    /// <summary>
    /// Publishes messages to the subscribers of the message's type.
    /// </summary>
    public interface IMessageHub
    {
        /// <summary>
        /// Calls <paramref name="action"/> for every message of type <typeparamref name="T"/>
        /// published from now on.
        /// </summary>
        void Subscribe<T>(Action<T> action);

        /// <summary>
        /// Hands <paramref name="message"/> to the global handler and to every subscriber of
        /// <typeparamref name="T"/>.
        /// </summary>
        void Publish<T>(T message);

        /// <summary>
        /// Sets the one handler that sees every published message with its type.
        /// </summary>
        void RegisterGlobalHandler(Action<Type, object> onMessage);
    }
}
