/*
 * Guards an LRUCache created with capacity 100 behind one lock. Put adds or overwrites an entry
 * and returns the value stored.
 */
using System.Collections.Generic;
using Java.Lang;

using Android.Util;

namespace com.fenrevio.android.objects
{
    public class SoftReferenceHashTable<TKey, TValue> 
    {
        private object cacheLock = new object();
        LRUCache<TKey,TValue> cache = new LRUCache<TKey,TValue>(100);

        public TValue Put(TKey key, TValue value)
        {
            lock (cacheLock) {
                if (cache.ContainsKey(key)) {
                    cache[key] = value;
                }
                else {
                    cache.Add(key, value);
                }
                return value;
            }
        }

        /// <summary>
        /// Returns default(TValue) for an absent key. An entry found holding null is logged under
        /// the "UrlImageViewHelper" tag, removed, and also returned as default.
        /// </summary>
        public TValue Get(TKey key)
        {
            TValue value = default(TValue);
            lock (cacheLock) {
                if (cache.ContainsKey(key)) {
                    value = cache[key];
                    if(value==null) {
                        Log.Debug("UrlImageViewHelper", key.ToString () + " Lost Reference");
                        cache.Remove (key);
                        value = default(TValue);
                    }
                } else {
                    value = default (TValue);
                }
            }
            return value;
        }
    }
}
