using System;
using System.Collections.Generic;
using PriraTor.Framework;

namespace PriraTor.Utils
{
    /// <summary>
    /// Represents a cache that can cache any objects from any calculator.
    /// </summary>
    /// <typeparam name="K">The type of key values.</typeparam>
    /// <typeparam name="V">The type for value.</typeparam>
    public class GenericCache<K, V>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericCache{K,V}"/> class.
        /// </summary>
        /// <param name="valueCalculator">The value calculator.</param>
        public GenericCache(Func<K, V> valueCalculator)
        {
            _valueCalculator = valueCalculator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericCache{K,V}"/> class.
        /// </summary>
        public GenericCache()
        {
            _valueCalculator = null;
        }

        /// <summary>
        /// Gets the value from the cache or calculates the value if it's missing from
        /// the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public V GetValue(K key)
        {
            return GetValue(key, _valueCalculator);
        }

        /// <summary>
        /// Gets the value from the cache or calculates the value if it's missing from
        /// the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="valueCalculator">The method for calulating a value for an alternative calculator.</param>
        /// <returns></returns>
        public V GetValue(K key, Func<K, V> valueCalculator)
        {
            V value;
            if (!_cache.TryGetValue(key, out value))
            {
                // With the parameterless constructor, calling GetValue(key) on a miss throws,
                // because the calculator is null.
                value = valueCalculator(key);
            }
            // Null results are not stored, so they are calculated again on the next lookup; a hit
            // is written back unchanged.
            if(value != null)
            {
                _cache[key] = value;
            }
            return value;
        }

        /// <summary>
        /// The dictionary for containing the cache.
        /// </summary>
        private readonly Dictionary<K, V> _cache = new Dictionary<K, V>();

        /// <summary>
        /// The value calculator.
        /// </summary>
        private readonly Func<K, V> _valueCalculator;
    }
}
