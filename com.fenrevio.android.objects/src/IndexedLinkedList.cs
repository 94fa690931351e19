/*
 * Keeps values in insertion order in a linked list, plus a value-to-node dictionary so Remove
 * needs no list scan and RemoveFirst drops the oldest.
 */
using System.Collections.Generic;

namespace com.fenrevio.android.objects
{
    public class IndexedLinkedList<T>
    {
        private LinkedList<T> data = new LinkedList<T>();
        private Dictionary<T, LinkedListNode<T>> index = new Dictionary<T, LinkedListNode<T>>();

        /// <summary>
        /// Re-adding a value appends a new node and re-points the index to it; the earlier node
        /// stays in the list unindexed.
        /// </summary>
        public void Add(T value)
        {
            index[value] = data.AddLast(value);
        }

        public void RemoveFirst()
        {
            index.Remove(data.First.Value);
            data.RemoveFirst();
        }

        public void Remove(T value)
        {
            LinkedListNode<T> node;
            if (index.TryGetValue(value, out node))
            {
                data.Remove(node);
                index.Remove(value);
            }
        }

        public int Count { get { return data.Count; } }
        public void Clear() {
            data.Clear ();
            index.Clear ();
        }

        /// <summary>
        /// First, like RemoveFirst, throws on an empty list.
        /// </summary>
        public T First {
            get {
                return data.First.Value;
            }
        }
    }
}
