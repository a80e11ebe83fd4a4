/*
 * Attaches a converter type to a class or struct, at most once and not inherited. The type is
 * stored as given and is not checked here.
 */
using System;

namespace Peldevio.Guardian.Backend.Encoding
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    public sealed class MimeBodyConvertibleAttribute : Attribute
    {
        public MimeBodyConvertibleAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; set; }
    }
}
