/*
 * Abstract root of file-system errors. Each file system raises its own subtype, produced by the
 * converter it gives to AbstractFileSystem.
 */
using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.IO.FileSystems
{
    [Serializable]
    public abstract class FileSystemException : Exception
    {
        protected FileSystemException()
        {
        }

        protected FileSystemException(string message)
            : base(message)
        {
        }

        protected FileSystemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed so that the [Serializable] subtypes can be deserialized.
        /// </summary>
        protected FileSystemException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
