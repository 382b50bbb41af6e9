/*
 * Maps subscription ids to callbacks, with every access locked on the inner dictionary. It also
 * holds an optional one-shot callback that fires when the dictionary becomes empty, either at once
 * when it is set or after the removal that empties the dictionary.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Fdi;
using Fdi.DeviceAccess;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  public sealed class SubscriptionDictionary<T>
  {
    private Action _EmptyNotificationCallback;

    private readonly Dictionary<SubscriptionId, T> _SubscriptionCallbacks;

    public SubscriptionDictionary()
    {
      _SubscriptionCallbacks = new Dictionary<SubscriptionId, T>();
      _EmptyNotificationCallback = null;
    }

    public Dictionary<SubscriptionId, T> Clone()
    {
      lock (_SubscriptionCallbacks)
      {
        // Returns a copy made under the lock, so the caller can iterate it without holding the
        // lock while others add or remove.
        return _SubscriptionCallbacks.ToDictionary(pair => pair.Key, pair => pair.Value);
      }
    }

    public void SetEmptyNotificationCallback(Action callback)
    {
      lock (_SubscriptionCallbacks)
      {
        _EmptyNotificationCallback = callback;

        // execute the empty notification right away, if the dictionary is already empty
        var isEmpty = !_SubscriptionCallbacks.Any();
        // The stored callback is cleared before it runs, so it fires only once. It runs while the
        // lock is held. When the dictionary is not empty, the callback is only stored for later.
        if (callback != null && isEmpty)
        {
          _EmptyNotificationCallback = null;
          callback();
        }
      }
    }

    public void AddSubscription(SubscriptionId subscriptionId, T dataChangeCallback)
    {
      lock (_SubscriptionCallbacks)
      {
        // A duplicate id is ignored, and the first callback stays registered.
        if (!_SubscriptionCallbacks.ContainsKey(subscriptionId))
        {
          _SubscriptionCallbacks.Add(subscriptionId, dataChangeCallback);
        }
      }
    }

    public void RemoveSubscription(SubscriptionId subscriptionId)
    {
      lock (_SubscriptionCallbacks)
      {
        if (_SubscriptionCallbacks.ContainsKey(subscriptionId))
        {
          _SubscriptionCallbacks.Remove(subscriptionId);
        }
        else
        {
          // Removing an unknown id throws, and the empty check is then skipped.
          throw new FdiInvalidSubscriptionIdException("The subscription id to remove does not exist.");
        }

        // Passing the stored callback back in fires it if this removal emptied the dictionary. The
        // nested lock is re-entered on the same thread, so this does not block.
        SetEmptyNotificationCallback(_EmptyNotificationCallback);
      }
    }

    public T GetSubscriptionCallback(SubscriptionId subscriptionId)
    {
      lock (_SubscriptionCallbacks)
      {
        if (_SubscriptionCallbacks.ContainsKey(subscriptionId))
        {
          return _SubscriptionCallbacks[subscriptionId];
        }

        throw new FdiInvalidSubscriptionIdException("The subscription id does not exist.");
      }
    }

    public bool TryGetSubscriptionCallback(SubscriptionId subscriptionId, out T callback)
    {
      lock (_SubscriptionCallbacks)
      {
        // The non-throwing lookup: it returns false and sets the callback to default(T) for an
        // unknown id.
        return _SubscriptionCallbacks.TryGetValue(subscriptionId, out callback);
      }
    }
  }
}
