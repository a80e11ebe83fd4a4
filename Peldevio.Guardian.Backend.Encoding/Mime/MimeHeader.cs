/*
 * Parses a single MIME header line into a name, a main value and a dictionary of key=value
 * attributes, and compares headers by all three. The fields are set once, through the private
 * constructor that ParseHeader calls. For "Content-Type: text/plain; charset=utf-8" the name is
 * "Content-Type", the value "text/plain" and the attributes hold charset=utf-8. ToString rebuilds
 * only the value and its attributes, never the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Peldevio.Infrastructure;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public class MimeHeader : IEquatable<MimeHeader>
    {
        private readonly string _name;
        private readonly string _value;
        private readonly IDictionary<string, string> _attributes;

        public static MimeHeader ParseHeader(string header)
        {
            header = header.Trim();

            // A header with no colon at all makes the parse throw.
            if (!header.Contains(":")) throw new Exception("Invalid MIME header: " + header);

            int tokenIndex = header.IndexOf(':');

            string name = header.Substring(0, tokenIndex);
            header = header.Remove(0, tokenIndex + 1);
            header = header.Trim();
            string value = "";
            Dictionary<string, string> attributes = new Dictionary<string, string>();

            // Parse value and attributes
            if (header.Contains(";"))
            {
                List<string> attrs = header.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // The first segment is taken as the main value only when it has no '='. "a=1; b=2"
                // therefore gives an empty value and two attributes.
                if (!attrs[0].Contains("="))
                {
                    value = attrs[0];
                    attrs.RemoveAt(0);
                }
                foreach (string attr in attrs)
                {
                    string[] attrParts = attr.Split(new[] { '=' }, 2);
                    // Attribute keys compare case-sensitively. A repeated key makes Dictionary.Add
                    // throw ArgumentException.
                    attributes.Add(attrParts[0].Trim(), attrParts[1].Trim());
                }
            }
            else if (header.Contains("="))
            {
                string[] attrParts = header.Split(new[] { '=' }, 2);
                attributes.Add(attrParts[0].Trim(), attrParts[1].Trim());
                value = String.Empty;
            }
            else
            {
                value = header;
            }
            return new MimeHeader(name, value, attributes);
        }

        private MimeHeader(string name, string value, IDictionary<string, string> attributes)
        {
            _name = name;
            _value = value;
            _attributes = attributes;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }

        public IDictionary<string, string> Attributes
        {
            get { return _attributes; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Any object assignable to MimeHeader passes this check, subclasses included.
            if (!typeof(MimeHeader).IsAssignableFrom(obj.GetType())) return false;
            return Equals((MimeHeader)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (_name != null ? _name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_value != null ? _value.GetHashCode() : 0);
                // Each attribute is folded in with XOR, so the result does not depend on
                // dictionary order. This matches Equals, which also ignores order.
                hashCode = (hashCode * 397) ^ (_attributes != null ? _attributes.Aggregate(0, (hash, a) => hash ^ a.Key.GetHashCode() ^ a.Value.GetHashCode()) : 0);
                return hashCode;
            }
        }

        public static bool operator ==(MimeHeader left, MimeHeader right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MimeHeader left, MimeHeader right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_value);
            if (_attributes.Count > 0)
            {
                sb.Append(";");
                foreach (KeyValuePair<string, string> attribute in _attributes)
                {
                    sb.Append("{0}={1}; ".F(attribute.Key, attribute.Value));
                }
                // Drops the "; " left after the last attribute, so value "text/plain" with
                // charset=utf-8 prints "text/plain;charset=utf-8".
                sb.Remove(sb.Length - 2, 2);
            }
            return sb.ToString();
        }

        public bool Equals(MimeHeader other)
        {
            if (ReferenceEquals(null, other)) return false;
            // Equal counts plus an empty set difference of key/value pairs means both headers hold
            // the same attributes in any order.
            return _name == other._name && _value == other._value && _attributes.Count == other._attributes.Count && !_attributes.Except(other._attributes).Any();
        }
    }
}
