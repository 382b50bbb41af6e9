/*
 * Maps message names to their subscribers. AddLink stores a callback strongly or weakly, and
 * RemoveLink drops one match. GetLinks returns the live callbacks while pruning dead weak ones and
 * empty entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeFen.DtmManager.Environment.Mediators
{
    internal class MessageLinks
    {
        private readonly Dictionary<string, List<BaseSubscribtion<object>>> _Map;

        internal MessageLinks()
        {
            _Map = new Dictionary<string, List<BaseSubscribtion<object>>>();
        }

        internal void AddLink(string message, Action<object> callback, bool persist)
        {
            if (!_Map.ContainsKey(message))
                _Map[message] = new List<BaseSubscribtion<object>>();

            // When persist is set, the subscriber is kept alive; otherwise only a weak reference
            // to the callback's target is held.
            if (persist)
                _Map[message].Add(new StrongSubscription<object>(callback));
            else
                _Map[message].Add(new WeakSubscription<object>(callback));
        }

        public void RemoveLink(string message, Action<object> callback)
        {
            if (!_Map.ContainsKey(message))
                return;

            RemoveLink(_Map[message], callback);
        }

        private void RemoveLink(ICollection<BaseSubscribtion<object>> messages, Action<object> callback)
        {
            // Only the first match is removed, so a callback added twice needs two calls. An
            // emptied list stays in the map until GetLinks runs for that message.
            var subscription = messages.FirstOrDefault(x => x.IsEqual(callback));

            if (subscription != null)
                messages.Remove(subscription);
        }

        internal List<Action<object>> GetLinks(string message)
        {
            // Returns null, not an empty list, for an unknown message.
            if (!_Map.ContainsKey(message))
                return null;

            List<Action<object>> callbacks = new List<Action<object>>();

            var subscribtions = _Map[message];
            // Walking backwards lets RemoveAt run without skipping entries. Example: [A, B dead,
            // C] yields [C, A] and leaves [A, C], so callbacks come back newest first.
            for (int i = subscribtions.Count - 1; i > -1; i--)
            {
                var callback = subscribtions[i].GetAction();
                if (callback == null)
                    subscribtions.RemoveAt(i);
                else
                {
                    callbacks.Add(callback);
                }
            }

            RemoveMessageIfNecessary(subscribtions, message);

            return callbacks;
        }

        private void RemoveMessageIfNecessary(ICollection<BaseSubscribtion<object>> subscribtions, string message)
        {
            if (subscribtions.Count == 0)
                _Map.Remove(message);
        }
    }
}
