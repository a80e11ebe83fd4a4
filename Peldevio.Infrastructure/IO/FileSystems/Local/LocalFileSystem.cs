/*
 * Local-disk file system built on System.IO. It is exposed as a single instance typed IFileSystem,
 * so its calls pass through the AbstractFileSystem conversion into LocalFileSystemException.
 */
using System.IO;

namespace Peldevio.Infrastructure.IO.FileSystems.Local
{
    public sealed class LocalFileSystem : AbstractFileSystem
    {
        public static readonly IFileSystem Instance = new LocalFileSystem();

        private LocalFileSystem() : base(e => new LocalFileSystemException(e)) { }

        public override bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public override bool FolderExists(string path)
        {
            return Directory.Exists(path);
        }

        public override FileInfo GetFileInfo(string path)
        {
            // The name is fully qualified because this namespace's own FileInfo struct hides
            // System.IO.FileInfo. Length throws for a missing file, and FullName gives an absolute
            // path.
            var info = new System.IO.FileInfo(path);
            return new FileInfo(info.Name, info.Length, info.FullName);
        }

        public override FolderInfo GetFolderInfo(string path)
        {
            var info = new DirectoryInfo(path);
            return new FolderInfo(info.Name, info.FullName);
        }

        public override IFile GetFile(string path, bool shouldCreate = false)
        {
            return new LocalFile(path, shouldCreate);
        }

        public override IFolder GetFolder(string path, bool shouldCreate = false)
        {
            // CreateDirectory also builds any missing parents. Without shouldCreate, a missing
            // folder still yields a LocalFolder.
            if (!Directory.Exists(path) && shouldCreate)
            {
                Directory.CreateDirectory(path);
            }

            return new LocalFolder(path);
        }
    }
}
