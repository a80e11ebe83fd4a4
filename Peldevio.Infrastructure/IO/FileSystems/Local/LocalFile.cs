/*
 * Handle to a path on the local disk; constructing it does no IO. Open goes through
 * FileEx.AttemptOpen, so a locked file is retried before the open fails, and other processes may
 * only read while the stream is open. OpenOrCreate is used only when the handle was made with
 * shouldCreate.
 */
using System.IO;

namespace Peldevio.Infrastructure.IO.FileSystems.Local
{
    internal sealed class LocalFile : IFile
    {
        private readonly string _path;
        private readonly bool _shouldCreate;

        public LocalFile(string path, bool shouldCreate)
        {
            _path = path;
            _shouldCreate = shouldCreate;
        }

        public string Path
        {
            get { return _path; }
        }

        public Stream Open(FileAccess fileAccess)
        {
            return _shouldCreate ? FileEx.AttemptOpen(_path, FileMode.OpenOrCreate, fileAccess, FileShare.Read)
                                 : FileEx.AttemptOpen(_path, FileMode.Open, fileAccess, FileShare.Read);
        }
    }
}
