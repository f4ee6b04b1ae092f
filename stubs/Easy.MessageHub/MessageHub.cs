// Replacement for the Easy.MessageHub package (not served here): own in-process message hub; a
// message reaches the subscribers of exactly its published type, in the order they subscribed.
using System;
using System.Collections.Generic;

namespace Easy.MessageHub
{
    public class MessageHub : IMessageHub
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Delegate>> _subscribers = new Dictionary<Type, List<Delegate>>();
        private Action<Type, object> _globalHandler;

        public void Subscribe<T>(Action<T> action)
        {
            lock (_lock)
            {
                if (!_subscribers.TryGetValue(typeof(T), out var actions))
                {
                    _subscribers[typeof(T)] = actions = new List<Delegate>();
                }

                actions.Add(action);
            }
        }

        /// <summary>
        /// Handlers run on the publishing thread, outside the lock, so a handler may subscribe or
        /// publish itself; those changes take effect from the next publish on.
        /// </summary>
        public void Publish<T>(T message)
        {
            Action<Type, object> globalHandler;
            Delegate[] actions;
            lock (_lock)
            {
                globalHandler = _globalHandler;
                actions = _subscribers.TryGetValue(typeof(T), out var list) ? list.ToArray() : Array.Empty<Delegate>();
            }

            globalHandler?.Invoke(typeof(T), message);
            foreach (Action<T> action in actions)
            {
                action(message);
            }
        }

        /// <summary>
        /// A later call replaces the earlier handler.
        /// </summary>
        public void RegisterGlobalHandler(Action<Type, object> onMessage)
        {
            lock (_lock)
            {
                _globalHandler = onMessage;
            }
        }
    }
}
