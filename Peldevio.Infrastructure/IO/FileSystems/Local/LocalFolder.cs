/*
 * Folder on the local disk against which every path argument is resolved with Path.Combine.
 * Relative names land under the folder, while rooted paths are used as given. Files and folders
 * come back as LocalFile and LocalFolder handles that do no IO until they are used.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Peldevio.Infrastructure.IO.FileSystems.Local
{
    public sealed class LocalFolder : IFolder
    {
        private readonly string _path;

        public LocalFolder(string path)
        {
            _path = path;
        }

        private string TranslatePath(string path)
        {
            return System.IO.Path.Combine(_path, path);
        }

        public string Path
        {
            get { return _path; }
        }

        public bool FileExists(string path)
        {
            return File.Exists(TranslatePath(path));
        }

        public bool FolderExists(string path)
        {
            return Directory.Exists(TranslatePath(path));
        }

        public IFile GetFile(string path, bool shouldCreate = false)
        {
            return new LocalFile(TranslatePath(path), shouldCreate);
        }

        public void MoveFile(string from, string to)
        {
            File.Move(TranslatePath(from), TranslatePath(to));
        }

        public void CopyFile(string from, string to)
        {
            // File.Copy without overwrite throws if the target already exists.
            File.Copy(TranslatePath(from), TranslatePath(to));
        }

        public void DeleteFile(string path)
        {
            File.Delete(TranslatePath(path));
        }

        public IFolder GetFolder(string path, bool shouldCreate = false)
        {
            path = TranslatePath(path);

            if (!Directory.Exists(path) && shouldCreate)
            {
                Directory.CreateDirectory(path);
            }

            return new LocalFolder(path);
        }

        public void MoveFolder(string from, string to)
        {
            Directory.Move(TranslatePath(from), TranslatePath(to));
        }

        /// <summary>
        /// Copies recursively: it creates the target, copies the files at this level, then recurses
        /// once per subfolder. The recursion passes an absolute target, which Path.Combine keeps
        /// unchanged. For this folder C:\a and CopyFolder("x", "y"), subfolder z is copied by
        /// LocalFolder(C:\a\x).CopyFolder("z", C:\a\y\z), giving source C:\a\x\z and the same
        /// target.
        /// </summary>
        public void CopyFolder(string from, string to)
        {
            from = TranslatePath(from);
            to = TranslatePath(to);

            if (!Directory.Exists(to))
            {
                Directory.CreateDirectory(to);
            }

            foreach (string file in Directory.GetFiles(from))
            {
                string name = System.IO.Path.GetFileName(file);
                File.Copy(file, System.IO.Path.Combine(to, name));
            }

            foreach (string folder in Directory.GetDirectories(from))
            {
                string name = System.IO.Path.GetFileName(folder);
                new LocalFolder(from).CopyFolder(name, System.IO.Path.GetFullPath(System.IO.Path.Combine(to, name)));
            }
        }

        public void DeleteFolder(string path)
        {
            // The true argument deletes the folder together with everything inside it.
            Directory.Delete(TranslatePath(path), true);
        }

        public IEnumerable<IFile> GetFolderContents(string pattern)
        {
            // Lists only the files directly in this folder that match the pattern, not subfolders.
            // The pattern is not resolved against the folder, and the sequence is read lazily.
            return Directory.EnumerateFiles(_path, pattern).Select(path => new LocalFile(path, false));
        }
    }
}
