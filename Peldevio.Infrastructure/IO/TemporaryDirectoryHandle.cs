/*
 * Ties a directory's lifetime to an object. The constructor makes sure the directory exists, and
 * managed disposal deletes it with all its contents, then waits until the file system no longer
 * reports it. The handle converts implicitly to its path string, and ToString and GetHashCode also
 * go by the path, so it can stand where a path is expected.
 */
namespace Peldevio.Infrastructure.IO
{
    using System.IO;
    using System.Threading;
    using Patterns.Disposal;

    /// <summary>
    /// Provides an "auto disposable" directory, where upon object reclamation the I/O layer is instructed to recursively remove directory contents.
    /// </summary>
    public sealed class TemporaryDirectoryHandle : AbstractDisposable
    {
        /// <summary>
        /// Stored as given and never made absolute, so a relative path is resolved against the
        /// current directory at each file-system call.
        /// </summary>
        private readonly string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemporaryDirectoryHandle"/> type.
        /// </summary>
        /// <remarks>
        ///     Upon object disposal the directory is recursively removed.
        /// </remarks>
        /// <param name="path">The path to use as the temporary directory.</param>
        public TemporaryDirectoryHandle(string path)
        {
            this._path = path;
            // An existing directory is reused with whatever it already holds, and all of it is
            // removed on disposal.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Gets the path to the current <see cref="TemporaryDirectoryHandle"/>.
        /// </summary>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Casts the specified <see cref="TemporaryDirectoryHandle"/> to a <see cref="string"/>.
        /// </summary>
        /// <param name="handle">The <see cref="TemporaryDirectoryHandle"/> to cast.</param>
        /// <returns>The <see cref="TemporaryDirectoryHandle.Path"/> value.</returns>
        public static implicit operator string(TemporaryDirectoryHandle handle)
        {
            // A null handle throws NullReferenceException here.
            return handle.Path;
        }

        /// <summary>
        /// Gets the path value for the current <see cref="TemporaryDirectoryHandle"/>.
        /// </summary>
        /// <returns>A <see cref="string"/>.</returns>
        public override string ToString()
        {
            return _path;
        }

        /// <summary>
        /// Gets the hash code value for the current <see cref="TemporaryDirectoryHandle"/>.
        /// </summary>
        /// <returns>A <see cref="int"/>.</returns>
        /// <see cref="_path" />
        public override int GetHashCode()
        {
            return _path.GetHashCode();
        }

        /// <summary>
        /// Releases the managed resources associated with this type.
        /// </summary>
        /// <param name="managed"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool managed)
        {
            if (managed)
            {
                // The recursive delete removes all files and subdirectories. If something inside
                // is locked or read-only it throws IOException or UnauthorizedAccessException, and
                // the wait below is never reached.
                if (Directory.Exists(_path)) Directory.Delete(_path, true);
                // Waits with no timeout until Directory.Exists returns false, because a deleted
                // directory can remain visible briefly while other handles to it are open.
                // Yielding each round lets other threads run.
                SpinWait.SpinUntil(() =>
                    {
                        Thread.Yield();
                        return !Directory.Exists(_path);
                    });
            }
        }
    }
}
