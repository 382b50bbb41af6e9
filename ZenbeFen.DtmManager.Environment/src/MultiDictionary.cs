using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Environment
{
    /// <summary>
    /// A dictionary holding a list of values per key; Get returns the key's list, or null when the key has none.
    /// </summary>
    public class MultiDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, List<TValue>> _Map = new Dictionary<TKey, List<TValue>>();

        public void Add(TKey key, TValue value)
        {
            if (!_Map.TryGetValue(key, out var values))
                _Map[key] = values = new List<TValue>();
            values.Add(value);
        }

        public IList<TValue> Get(TKey key)
        {
            return _Map.TryGetValue(key, out var values) ? values : null;
        }

        public void Remove(TKey key, TValue value)
        {
            if (!_Map.TryGetValue(key, out var values))
                return;
            values.Remove(value);
            if (values.Count == 0)
                _Map.Remove(key);
        }
    }
}
