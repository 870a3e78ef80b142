/*
 * Keeps key/value pairs in insertion order, while a sorted dictionary keyed by the lowercased key
 * gives case-insensitive lookup of one entry per key. An entry whose key is already indexed is
 * still appended to the list, but it is not indexed until RemoveEntry removes the entry ahead of
 * it. The key-based indexer and TakeValue read and change only the indexed entry, and both return
 * null for a missing key.
 */
namespace ValnoVo
{
    using System;
    using System.Collections.Generic;

    internal class NamedValueList : List<NamedValue>
    {
        /// <summary>
        /// Maps ToLowerInvariant of each key to the entry that lookups use; every entry's Key must
        /// be non-null, since each method lowercases it.
        /// </summary>
        private SortedDictionary<string, NamedValue> index;

        public NamedValueList()
        {
            this.index = new SortedDictionary<string, NamedValue>();
        }

        public void AddPair(string key, object value)
        {
            this.AddUnique(new NamedValue(key, value));
        }

        public void AddUnique(NamedValue entry)
        {
            // Example: adding "Color" and then "COLOR" stores both in the list, but the index
            // keeps pointing at "Color".
            if (!this.index.ContainsKey(entry.Key.ToLowerInvariant()))
            {
                this.index.Add(entry.Key.ToLowerInvariant(), entry);
            }
            base.Add(entry);
        }

        public bool RemoveEntry(NamedValue entry)
        {
            bool removed = base.Remove(entry);
            // Points the index slot for this key at the first entry with that key still in the
            // list, or drops it when none remains.
            string key = entry.Key.ToLowerInvariant();
            int next = this.FindIndex(e => e.Key.ToLowerInvariant() == key);
            if (next < 0)
            {
                this.index.Remove(key);
            }
            else
            {
                this.index[key] = base[next];
            }
            return removed;
        }

        public bool ContainsKey(string key)
        {
            return this.index.ContainsKey(key.ToLowerInvariant());
        }

        public object TakeValue(string key)
        {
            NamedValue entry;
            if (!this.index.TryGetValue(key.ToLowerInvariant(), out entry))
            {
                return null;
            }
            // Takes the entry out of both the list and the index, so a later entry with the same
            // key becomes the one returned next time.
            this.RemoveEntry(entry);
            return entry.Value;
        }

        public object this[string key]
        {
            get
            {
                NamedValue entry;
                if (!this.index.TryGetValue(key.ToLowerInvariant(), out entry))
                {
                    return null;
                }
                return entry.Value;
            }
            set
            {
                // A missing key appends a new pair; an existing key updates the indexed entry in
                // place and leaves same-key duplicates untouched.
                NamedValue entry;
                if (!this.index.TryGetValue(key.ToLowerInvariant(), out entry))
                {
                    this.AddPair(key, value);
                }
                else
                {
                    entry.Value = value;
                }
            }
        }
    }
}
