/*
 * Marker for interfaces or methods, one per target, not inherited.
 */
using System;

namespace Peldevio.Guardian.Backend.Encoding
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class MultipartUploadAttribute : Attribute
    {
    }
}
