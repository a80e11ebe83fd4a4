/*
 * Keeps a collection of header name/value pairs whose names match ignoring case, and writes them
 * out as one "Name: value" line per header. Assigning through the indexer either adds the header
 * or replaces it. Add throws on a name that is already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Peldevio.Infrastructure;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public class MimeHeaders : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string key]
        {
            // Reading a missing name throws KeyNotFoundException, so check Contains first.
            get { return _headers[key]; }
            set
            {
                if (!_headers.ContainsKey(key))
                {
                    _headers.Add(key, value);
                    return;
                }
                _headers[key] = value;
            }
        }

        public bool Contains(string key)
        {
            return _headers.ContainsKey(key);
        }

        public void Add(string key, string value)
        {
            _headers.Add(key, value);
        }

        public void Remove(string key)
        {
            _headers.Remove(key);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Output order is the dictionary's enumeration order, not a defined header order.
            foreach (KeyValuePair<string, string> header in this)
            {
                sb.AppendLine("{0}: {1}".F(header.Key, header.Value));
            }
            return sb.ToString();
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _headers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}
