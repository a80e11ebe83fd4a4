/*
 * Network error for an aborted accept. It derives from NetworkException so callers can catch it
 * along with other network failures, and its serialization constructor supports [Serializable].
 */
using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.IO.Networking.Connections
{
    [Serializable]
    public sealed class AcceptAbortedException : NetworkException
    {
        public AcceptAbortedException()
        {
        }

        public AcceptAbortedException(string message)
            : base(message)
        {
        }

        public AcceptAbortedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public AcceptAbortedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
