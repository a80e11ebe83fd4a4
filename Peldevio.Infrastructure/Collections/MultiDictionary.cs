/*
 * Maps each key to a collection of values, built on `Dictionary`. `Add` and `AddRange` create a
 * list the first time a key is used, or when the stored collection is null. `Remove` and
 * `RemoveAll` drop the key once its collection becomes empty. The serialization constructor lets
 * the dictionary be rebuilt when deserialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.Collections
{
    [Serializable]
    public sealed class MultiDictionary<TKey, TValue> : Dictionary<TKey, ICollection<TValue>>
    {
        public MultiDictionary() { }

        public MultiDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #region Public methods

        public void Add(TKey key, TValue item)
        {
            EnsureKeyExists(key);

            this[key].Add(item);
        }

        public void AddRange(TKey key, IEnumerable<TValue> items)
        {
            EnsureKeyExists(key);

            var itemList = this[key];

            foreach (var item in items)
            {
                itemList.Add(item);
            }
        }

        /// <summary>
        /// Returns false for an unknown key; a key left with an empty collection is removed even
        /// when the value was not found.
        /// </summary>
        public bool Remove(TKey key, TValue value)
        {
            if (!ContainsKey(key)) return false;

            bool removed = this[key].Remove(value);

            if (this[key].Count == 0)
                Remove(key);

            return removed;
        }

        /// <summary>
        /// Returns true whenever the key exists, even if nothing matched; it loops over a copy so
        /// that removing from the live collection does not break the enumeration.
        /// </summary>
        public bool RemoveAll(TKey key, Predicate<TValue> match)
        {
            if (!ContainsKey(key)) return false;

            var itemList = this[key];

            foreach (var item in new List<TValue>(itemList))
            {
                // With equal duplicates, each matching copy removes one occurrence, so all of them
                // end up removed.
                if (match(item))
                    itemList.Remove(item);
            }

            if (this[key].Count == 0)
                Remove(key);

            return true;
        }

        #endregion Public methods

        #region Helper methods

        /// <summary>
        /// Checks whether the key already exists in the dictionary, and invalidates the value if it is <c>null</c>.
        /// </summary>
        /// <param name="key">The key to check.</param>
        private void EnsureKeyExists(TKey key)
        {
            // A missing key and a key holding null both get a new list with room for one item.
            if (!ContainsKey(key))
            {
                this[key] = new List<TValue>(1);
            }
            else if(this[key] == null)
            {
                this[key] = new List<TValue>(1);
            }
        }

        #endregion Helper methods
    }
}
