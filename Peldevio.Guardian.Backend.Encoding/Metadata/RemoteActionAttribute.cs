using System;

namespace Peldevio.Guardian.Backend.Metadata
{
    /// <summary>
    /// Names the action of the central server that an aspect method calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class RemoteActionAttribute : Attribute
    {
        public RemoteActionAttribute(string actionName)
        {
            ActionName = actionName;
        }

        public string ActionName { get; private set; }
    }
}
