/*
 * Error type for the local file system. The LocalFileSystem converter uses the constructor that
 * takes only the inner exception, which supplies a fixed message.
 */
using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.IO.FileSystems.Local
{
    [Serializable]
    public class LocalFileSystemException : FileSystemException
    {
        public LocalFileSystemException()
        {
        }

        public LocalFileSystemException(string message)
            : base(message)
        {
        }

        public LocalFileSystemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public LocalFileSystemException(Exception innerException)
            : base("An error occcured whilst accessing the local file system.", innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that lets this [Serializable] exception be deserialized.
        /// </summary>
        protected LocalFileSystemException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
