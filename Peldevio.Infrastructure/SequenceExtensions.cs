/*
 * Adds LINQ-style helpers for sequences and collections. They wrap a live enumerator as a
 * sequence, run an action per item, check element types and split a sequence into fixed-size
 * groups. They also convert between NameValueCollection, key-value pairs and a comma-joined
 * string. Clump and ToPairs do their work only when enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Peldevio.Infrastructure
{
    public static class SequenceExtensions
    {
        public static IEnumerable<T> AsEnumerable<T>(this IEnumerator<T> enumerator)
        {
            return new AnonymousEnumerable<T>(enumerator);
        }

        private sealed class AnonymousEnumerable<T> : IEnumerable<T>
        {
            readonly IEnumerator<T> _enumerator;

            public AnonymousEnumerable(IEnumerator<T> enumerator)
            {
                _enumerator = enumerator;
            }

            /// <summary>
            /// Every call hands back the same wrapped enumerator, at whatever position it was left,
            /// so the sequence can be walked through only once.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                return _enumerator;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            foreach (T item in sequence)
                action.Invoke(item);
        }

        public static bool IsHomogenous(this IEnumerable sequence, Type rootType, bool allowDerived = false)
        {
            // With allowDerived, subclasses and implementers of rootType pass; otherwise the
            // runtime type must match exactly. An empty sequence returns true.
            if (allowDerived)
                return sequence.Cast<Object>().All(item => rootType.IsAssignableFrom(item.GetType()));
            return sequence.Cast<Object>().All(item => item.GetType() == rootType);
        }

        public static IEnumerable<IEnumerable<T>> Clump<T>(this IEnumerable<T> sequence, int clumpLength)
        {
            LinkedList<T> clump = new LinkedList<T>();
            foreach (T item in sequence)
            {
                clump.AddLast(item);
                // A clump is yielded each time its count reaches clumpLength, so 7 items with
                // length 3 give groups of 3, 3 and 1. A clumpLength of zero makes the modulo throw
                // on the first item.
                if (clump.Count % clumpLength == 0)
                {
                    yield return clump;

                    // Create a new clump because the enumerator owns the old one, and
                    // will be modifying it with the next iteration.
                    clump = new LinkedList<T>();
                }
            }

            // Yield the last clump, if it's not empty
            if (clump.Count > 0)
                yield return clump;
        }

        public static IEnumerable<KeyValuePair<string, string>> ToPairs(this NameValueCollection collection)
        {
            return from key in collection.Cast<string>()
                   select new KeyValuePair<string, string>(key, collection[key]);
        }

        public static NameValueCollection ToNameValueCollection(this IEnumerable<KeyValuePair<string, string>> source)
        {
            var result = new NameValueCollection();
            // Assigning through the indexer replaces any earlier value, so a duplicate key keeps
            // the last pair's value.
            foreach (KeyValuePair<string, string> pair in source)
                result[pair.Key] = pair.Value;
            return result;
        }

        public static string CommaDeliminated(this IEnumerable<string> source)
        {
            return string.Join(",", source);
        }
    }
}
