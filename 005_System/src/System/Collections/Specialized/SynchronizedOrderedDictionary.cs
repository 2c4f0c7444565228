/*
 * Wraps an OrderedDictionary, whose entries are reachable both by key and by insertion position,
 * and locks the inner collection's SyncRoot around each call. SyncRoot hands out that same object,
 * so a caller can lock it to make several calls atomic; Monitor locks are reentrant, so members
 * still work inside such a block. The lock covers only the call itself. Enumerators and the Keys
 * and Values collections are used after it is released, so iteration needs its own lock on
 * SyncRoot.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace System.Collections.Specialized
{
    public class SynchronizedOrderedDictionary : IOrderedDictionary
    {
        private OrderedDictionary orderedDictionary;

        public SynchronizedOrderedDictionary()
        {
            orderedDictionary = new OrderedDictionary();
        }
        public IDictionaryEnumerator GetEnumerator()
        {
            lock (this.SyncRoot)
            {
                // The enumerator is created under the lock but advanced later without it, so wrap
                // the whole foreach in a lock on SyncRoot to keep writers out.
                return orderedDictionary.GetEnumerator();
            }
        }

        /// <summary>
        /// index may range from 0 to Count; inserting shifts later entries up one position.
        /// </summary>
        public void Insert(int index, object key, object value)
        {
            lock (this.SyncRoot)
            {
                orderedDictionary.Insert(index, key, value);
            }
        }

        public void RemoveAt(int index)
        {
            lock (this.SyncRoot)
            {
                orderedDictionary.RemoveAt(index);
            }
        }

        /// <summary>
        /// This is the position indexer. An int argument always picks this overload, so an int key
        /// must be passed as object to reach the key indexer.
        /// </summary>
        public object this[int index]
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return orderedDictionary[index];
                }
            }
            set
            {
                lock (this.SyncRoot)
                {
                    orderedDictionary[index] = value;
                }
            }
        }

        public void Add(object key, object value)
        {
            lock (this.SyncRoot)
            {
                orderedDictionary.Add(key, value);
            }
        }

        public void Clear()
        {
            lock (this.SyncRoot)
            {
                orderedDictionary.Clear();
            }
        }

        public bool Contains(object key)
        {
            lock (this.SyncRoot)
            {
                return orderedDictionary.Contains(key);
            }
        }

        public bool IsFixedSize
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return ((IDictionary)orderedDictionary).IsFixedSize;
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return orderedDictionary.IsReadOnly;
                }
            }
        }

        public System.Collections.ICollection Keys
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return orderedDictionary.Keys;
                }
            }
        }

        public void Remove(object key)
        {
            lock (this.SyncRoot)
            {
                orderedDictionary.Remove(key);
            }
        }

        public System.Collections.ICollection Values
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return orderedDictionary.Values;
                }
            }
        }

        public object this[object key]
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return orderedDictionary[key];
                }
            }
            // Setting by key replaces the value of an existing key or appends a new entry at the
            // end.
            set
            {
                lock (this.SyncRoot)
                {
                    orderedDictionary[key] = value;
                }
            }
        }

        public void CopyTo(Array array, int index)
        {
            lock (this.SyncRoot)
            {
                orderedDictionary.CopyTo(array, index);
            }
        }

        public int Count
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return orderedDictionary.Count;
                }
            }
        }

        public bool IsSynchronized
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return ((ICollection)orderedDictionary).IsSynchronized;
                }
            }
        }

        public object SyncRoot
        {
            get
            {
                // Not locked, since it only returns the inner collection's lock object, which
                // every other member here locks on.
                return ((ICollection)orderedDictionary).SyncRoot;
            }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (this.SyncRoot)
            {
                return orderedDictionary.GetEnumerator();
            }
        }
    }
}
