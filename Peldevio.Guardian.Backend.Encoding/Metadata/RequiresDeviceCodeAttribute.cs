using System;

namespace Peldevio.Guardian.Backend.Metadata
{
    /// <summary>
    /// Marks a remote action that is sent with the device code of the client.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class RequiresDeviceCodeAttribute : Attribute
    {
    }
}
