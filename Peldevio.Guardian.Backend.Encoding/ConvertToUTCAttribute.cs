/*
 * Marker attribute for properties, fields and parameters; it carries no data.
 */
using System;

namespace Peldevio.Guardian.Backend.Encoding
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ConvertToUTCAttribute : Attribute
    {
    }
}
