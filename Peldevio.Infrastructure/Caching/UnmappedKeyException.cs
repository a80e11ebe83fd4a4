/*
 * Exception type in the caching family, deriving from `CachingException`, with the usual
 * constructor set, including the protected one used when an instance is rebuilt by serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.Caching
{
    [Serializable]
    public class UnmappedKeyException : CachingException
    {
        public UnmappedKeyException() { }

        public UnmappedKeyException(string message)
            : base(message) { }

        public UnmappedKeyException(string message, Exception innerException)
            : base(message, innerException) { }

        protected UnmappedKeyException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
