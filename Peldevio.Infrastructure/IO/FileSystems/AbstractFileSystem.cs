/*
 * Gives every file system a common error shape. The IFileSystem members are implemented
 * explicitly, and each forwards to the matching public abstract member and passes any exception
 * through the converter supplied by the derived class. Callers holding the concrete type call the
 * abstract members directly and see raw exceptions; only calls made through IFileSystem are
 * converted.
 */
using System;
using System.IO;

namespace Peldevio.Infrastructure.IO.FileSystems
{
    public abstract class AbstractFileSystem : IFileSystem
    {
        /// <summary>
        /// Maps any exception thrown by a member into the derived class's FileSystemException
        /// subtype. It also receives FileSystemExceptions, which get wrapped again.
        /// </summary>
        private readonly Func<Exception, FileSystemException> _exceptionConverter;

        protected AbstractFileSystem(Func<Exception, FileSystemException> exceptionConverter)
        {
            _exceptionConverter = exceptionConverter;
        }

        bool IFileSystem.FileExists(string path)
        {
            try
            {
                return FileExists(path);
            }
            catch (Exception ex)
            {
                // Throwing the converted exception starts a new stack trace; the original one
                // survives only if the converter keeps ex as the inner exception.
                throw _exceptionConverter(ex);
            }
        }

        bool IFileSystem.FolderExists(string path)
        {
            try
            {
                return FolderExists(path);
            }
            catch (Exception ex)
            {
                throw _exceptionConverter(ex);
            }
        }

        FileInfo IFileSystem.GetFileInfo(string path)
        {
            try
            {
                return GetFileInfo(path);
            }
            catch (Exception ex)
            {
                throw _exceptionConverter(ex);
            }
        }

        FolderInfo IFileSystem.GetFolderInfo(string path)
        {
            try
            {
                return GetFolderInfo(path);
            }
            catch (Exception ex)
            {
                throw _exceptionConverter(ex);
            }
        }

        IFile IFileSystem.GetFile(string path, bool shouldCreate)
        {
            try
            {
                return GetFile(path, shouldCreate);
            }
            catch (Exception ex)
            {
                throw _exceptionConverter(ex);
            }
        }

        IFolder IFileSystem.GetFolder(string path, bool shouldCreate)
        {
            try
            {
                return GetFolder(path, shouldCreate);
            }
            catch (Exception ex)
            {
                throw _exceptionConverter(ex);
            }
        }

        public abstract bool FileExists(string path);

        public abstract bool FolderExists(string path);

        public abstract FileInfo GetFileInfo(string path);

        public abstract FolderInfo GetFolderInfo(string path);

        /// <summary>
        /// The false default applies only to calls made on the class type; calls through
        /// IFileSystem pass their own argument.
        /// </summary>
        public abstract IFile GetFile(string path, bool shouldCreate = false);

        public abstract IFolder GetFolder(string path, bool shouldCreate = false);
    }
}
