/*
 * Wraps a dictionary with keyed operations that tolerate null keys, plus a subclass that performs
 * each operation under a private lock. Add keeps the first value for a duplicate key, missing keys
 * read as default, and the synchronized enumeration returns a snapshot list.
 */
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  #region class IdentifierMap

  internal class IdentifierMap<T, V>
  {
    protected readonly Dictionary<T, V> idMap;

    public virtual IEnumerable<V> Values { get; protected set; }

    public IdentifierMap()
    {
      idMap = new Dictionary<T, V>();
    }

    public virtual bool ContainsKey(T key)
    {
      // For value-type keys such as Guid the null check always passes, so Guid.Empty is an
      // ordinary key.
      return key != null && idMap.ContainsKey(key);
    }

    public virtual IEnumerable<KeyValuePair<T, V>> GetEnumerator()
    {
      // The live dictionary is returned, so enumerating it while it is modified throws; the
      // synchronized override instead returns a copy taken under its lock.
      return idMap;
    }

    /// <summary>
    /// A duplicate key is ignored without error: adding (k, a) and then (k, b) leaves a stored.
    /// </summary>
    public virtual void Add(T key, V value)
    {
      if (key != null && !idMap.ContainsKey(key))
      {
        idMap.Add(key, value);
      }
    }

    public virtual void Remove(T key)
    {
      if (key != null)
      {
        idMap.Remove(key);
      }
    }

    /// <summary>
    /// Returns default(V), which is null for reference types, when the key is missing or null, so a
    /// stored null looks like a missing key.
    /// </summary>
    public virtual V TryGetValue(T key)
    {
      V result = default(V);

      if (key != null)
      {
        idMap.TryGetValue(key, out result);
      }

      return result;
    }

    public virtual void Clear()
    {
      idMap.Clear();
    }
  }

  #endregion // class IdentifierMap

  #region class IdentifierMapSync

  /// <summary>
  /// Each single call runs under syncObj, but a sequence such as a look-up followed by a removal is
  /// not held under one lock.
  /// </summary>
  internal class IdentifierMapSynchronized<T, V> : IdentifierMap<T, V>
  {
    protected readonly object syncObj;

    public override IEnumerable<V> Values
    {
      get
      {
        lock (syncObj)
        {
          return base.Values;
        }
      }
      protected set
      {
        lock (syncObj)
        {
          // ReSharper disable once RedundantBaseQualifier
          base.Values = value;
        }
      }
    }

    public IdentifierMapSynchronized()
    {
      syncObj = new object();
    }

    public override void Add(T key, V value)
    {
      lock (syncObj)
      {
        if (key != null && !idMap.ContainsKey(key))
        {
          idMap.Add(key, value);
        }
      }
    }

    public override void Remove(T key)
    {
      lock (syncObj)
      {
        if (key != null)
        {
          idMap.Remove(key);
        }
      }
    }

    public override IEnumerable<KeyValuePair<T, V>> GetEnumerator()
    {
      lock (syncObj)
      {
        // The copy is taken under the lock, so callers may enumerate it while other threads change
        // the map.
        return new List<KeyValuePair<T, V>>(idMap);
      }
    }

    public override V TryGetValue(T key)
    {
      V result = default(V);
      lock (syncObj)
      {
        if (key != null)
        {
          idMap.TryGetValue(key, out result);
        }
      }
      return result;
    }

    public override bool ContainsKey(T key)
    {
      bool result = false;
      lock (syncObj)
      {
        if (key != null)
        {
          result = base.ContainsKey(key);
        }
      }
      return result;
    }

    public override void Clear()
    {
      lock (syncObj)
      {
        base.Clear();
      }
    }
  }
  #endregion // class IdentifierMapSync
}
