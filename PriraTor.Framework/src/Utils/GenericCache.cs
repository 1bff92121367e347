/*
 * Memoizes values per key in a dictionary, computing missing ones with the delegate given at
 * construction or one passed per call. A computed null is returned but not stored, so that key is
 * computed again on the next request.
 */
using System;
using System.Collections.Generic;


namespace PriraTor.Utils
{
    public class GenericCache<K, V>
    {
        private readonly Func<K, V> valueCalculator;

        private readonly Dictionary<K, V> cache = new Dictionary<K, V>();

        public GenericCache(Func<K, V> valueCalculator)
        {
            this.valueCalculator = valueCalculator;
        }

        public GenericCache()
        {
            valueCalculator = null;
        }

        public V GetValue(K key)
        {
            return GetValue(key, valueCalculator);
        }

        public V GetValue(K key, Func<K, V> valueCalculator)
        {
            V value = default(V);
            // A cached key returns the stored value without calling any calculator, even when a
            // different calculator is passed.
            if (!cache.TryGetValue(key, out value))
            {
                value = valueCalculator.Invoke(key);
                if (value != null)
                {
                    cache[key] = value;
                }
            }

            return value;
        }
    }
}
