/*
 * Adapts an IsolatedStorageFile to IIsolatedStorage. GetFile touches no storage: it only records
 * the path and the create flag, and the store is reached when the returned file is opened. Every
 * file handle shares the one IsolatedStorageFile passed in.
 */
using System.IO;
using System.IO.IsolatedStorage;

namespace Peldevio.Infrastructure.IO.FileSystems.Isolated
{
    public sealed class DefaultIsolatedStorage : IIsolatedStorage
    {
        private readonly IsolatedStorageFile _fileSystem;

        public DefaultIsolatedStorage(IsolatedStorageFile fileSystem)
        {
            _fileSystem = fileSystem;
        }

        private sealed class IsolatedFile : IIsolatedFile
        {
            private readonly IsolatedStorageFile _fileSystem;
            private readonly string _path;
            private readonly bool _shouldCreate;

            public IsolatedFile(IsolatedStorageFile fileSystem, string path, bool shouldCreate)
            {
                _fileSystem = fileSystem;
                _path = path;
                _shouldCreate = shouldCreate;
            }

            public string Path
            {
                get { return _path; }
            }

            public Stream Open(FileAccess fileAccess)
            {
                // A missing file is created only when the handle was made with shouldCreate. Other
                // openers may both read and write, unlike the read-only sharing in LocalFile. The
                // caller owns and must dispose the returned stream.
                return _fileSystem.OpenFile(_path, _shouldCreate ? FileMode.OpenOrCreate : FileMode.Open, fileAccess, FileShare.ReadWrite);
            }
        }

        public bool FileExists(string path)
        {
            return _fileSystem.FileExists(path);
        }

        public IIsolatedFile GetFile(string path, bool shouldCreate)
        {
            return new IsolatedFile(_fileSystem, path, shouldCreate);
        }
    }
}
