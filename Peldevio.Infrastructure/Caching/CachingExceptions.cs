/*
 * Defines the caching exception hierarchy. CachingException is the common base, and the subtypes
 * distinguish duplicate keys from loader failures. Each type keeps the standard constructor set,
 * including the serialization constructor, so instances can cross serialization boundaries.
 */
using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.Caching
{
    [Serializable]
    public class CachingException : Exception
    {
        public CachingException() { }
        public CachingException(string message) : base(message) { }
        public CachingException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Serialization constructor used when deserializing; derived types chain to it.
        /// </summary>
        protected CachingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class AlreadyExistsException : CachingException
    {
        public AlreadyExistsException() { }
        public AlreadyExistsException(string message) : base(message) { }
        public AlreadyExistsException(string message, Exception innerException) : base(message, innerException) { }
        protected AlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class CacheLoaderException : CachingException
    {
        public CacheLoaderException() { }
        public CacheLoaderException(string message) : base(message) { }
        public CacheLoaderException(string message, Exception innerException) : base(message, innerException) { }
        protected CacheLoaderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Takes only the inner exception and supplies a fixed message. The loader and factory
        /// wrappers use this constructor so the original failure stays in InnerException.
        /// </summary>
        public CacheLoaderException(Exception innerException) : base("An error occurred whilst loading values into a cache.", innerException) { }
    }
}
