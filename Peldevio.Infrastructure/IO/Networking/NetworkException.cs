/*
 * Base exception for networking errors such as AcceptAbortedException. Its protected serialization
 * constructor lets serializable subtypes be deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.IO.Networking
{
    [Serializable]
    public class NetworkException : Exception
    {
        public NetworkException()
        {
        }

        public NetworkException(string message)
            : base(message)
        {
        }

        public NetworkException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected NetworkException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
