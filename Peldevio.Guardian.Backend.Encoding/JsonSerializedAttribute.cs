/*
 * Marker for parameters and return values, at most one per target and not inherited.
 */
using System;

namespace Peldevio.Guardian.Backend.Encoding
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false, AllowMultiple = false)]
    public sealed class JsonSerializedAttribute : Attribute
    {
    }
}
