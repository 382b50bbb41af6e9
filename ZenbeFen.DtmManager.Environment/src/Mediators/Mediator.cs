/*
 * Keeps the callbacks per message name in one MessageLinks behind a lock. Notify fetches the
 * message's callbacks under the lock and calls them after releasing it, so a slow callback does
 * not block other threads that subscribe, unsubscribe or notify.
 */
using System;

namespace ZenbeFen.DtmManager.Environment.Mediators
{
    /// <summary>
    /// Passes a message argument to every callback subscribed under the message name.
    /// </summary>
    public class Mediator
    {
        private readonly MessageLinks _Links = new MessageLinks();
        private readonly object _Lock = new object();

        public void Subscribe(Action<object> callback, string message, bool persist = false)
        {
            lock (_Lock)
                _Links.AddLink(message, callback, persist);
        }

        public void Unsubscribe(Action<object> callback, string message)
        {
            lock (_Lock)
                _Links.RemoveLink(message, callback);
        }

        public void Notify(string message, object arg)
        {
            System.Collections.Generic.List<Action<object>> callbacks;
            lock (_Lock)
                callbacks = _Links.GetLinks(message);
            // GetLinks gives null for a message without callbacks, and Notify then does nothing.
            if (callbacks == null)
                return;
            foreach (var callback in callbacks)
                callback(arg);
        }
    }
}
