// Stand-in for Prism (Prism.Common.ParametersBase), written for this app from its callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Common
{
    /// <summary>Key/value entries; keys are case-sensitive and may repeat (the first one is read).</summary>
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        /// <summary>A missing key or a null value gives default(T).</summary>
        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key != key) continue;
                value = entry.Value == null ? default
                    : entry.Value is T typed ? typed
                    : (T)Convert.ChangeType(entry.Value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                return true;
            }
            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
