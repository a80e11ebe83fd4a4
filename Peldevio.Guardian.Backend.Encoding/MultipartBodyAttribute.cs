/*
 * Marker for parameters only, one per parameter, not inherited.
 */
using System;

namespace Peldevio.Guardian.Backend.Encoding
{
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false, AllowMultiple = false)]
    public sealed class MultipartBodyAttribute : Attribute
    {
    }
}
