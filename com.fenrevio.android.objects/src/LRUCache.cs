/*
 * A dictionary that holds at most capacity entries: adding past it drops the entry used least
 * recently. Reading or writing an entry through the indexer counts as a use. IndexedLinkedList keeps
 * the keys from least to most recently used.
 */
using System.Collections.Generic;

namespace com.fenrevio.android.objects
{
    public class LRUCache<TKey, TValue>
    {
        private int capacity;
        private Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
        private IndexedLinkedList<TKey> order = new IndexedLinkedList<TKey>();

        public LRUCache(int capacity)
        {
            this.capacity = capacity;
        }

        public bool ContainsKey(TKey key)
        {
            return items.ContainsKey(key);
        }

        public TValue this[TKey key]
        {
            get
            {
                Touch(key);
                return items[key];
            }
            set
            {
                items[key] = value;
                Touch(key);
            }
        }

        public void Add(TKey key, TValue value)
        {
            items.Add(key, value);
            order.Add(key);
            if (order.Count > capacity)
            {
                items.Remove(order.First);
                order.RemoveFirst();
            }
        }

        public void Remove(TKey key)
        {
            items.Remove(key);
            order.Remove(key);
        }

        private void Touch(TKey key)
        {
            order.Remove(key);
            order.Add(key);
        }
    }
}
