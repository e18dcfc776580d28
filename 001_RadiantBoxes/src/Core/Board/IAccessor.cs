using System.Collections;
using System.Collections.Generic;

namespace Radiant.Core.Board
{
    /// <summary>
    /// Read-only map from location to value. A missing key, null or a cell off the board reads as
    /// the default value. A class rather than an interface so that a Dictionary converts to it.
    /// </summary>
    public class IAccessor<T> : IEnumerable<KeyValuePair<Location, T>>
    {
        private readonly Dictionary<Location, T> _items;
        private readonly T _defaultValue;

        public IAccessor(IEnumerable<KeyValuePair<Location, T>> items, T defaultValue)
        {
            _items = new Dictionary<Location, T>();
            if (items != null)
            {
                foreach (var item in items)
                {
                    _items[item.Key] = item.Value;
                }
            }
            _defaultValue = defaultValue;
        }

        public static implicit operator IAccessor<T>(Dictionary<Location, T> items)
        {
            return items == null ? null : new IAccessor<T>(items, default(T));
        }

        public T this[Location location]
        {
            get
            {
                T value;
                return location != null && _items.TryGetValue(location, out value) ? value : _defaultValue;
            }
        }

        public T this[int x, int y]
        {
            get { return this[new Location(x, y)]; }
        }

        public bool Contains(Location location)
        {
            return location != null && _items.ContainsKey(location);
        }

        /// <summary>
        /// A fresh copy the caller may change.
        /// </summary>
        public Dictionary<Location, T> ToDictionary()
        {
            return new Dictionary<Location, T>(_items);
        }

        public IEnumerator<KeyValuePair<Location, T>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
