using System;
using System.Globalization;
using Peldevio.Guardian.Backend.Encoding;

namespace Peldevio.Guardian.Backend.Protocol
{
    /// <summary>
    /// Encodes an enumeration value as its number, and decodes a number or a name back to it.
    /// </summary>
    public sealed class EnumerationEncoder<T> : ITypeEncoder
    {
        public object Encode(object source)
        {
            return Convert.ToInt64(source).ToString(CultureInfo.InvariantCulture);
        }

        public object Decode(object source)
        {
            return (T) Enum.Parse(typeof(T), source.ToString().Trim(), true);
        }
    }
}
