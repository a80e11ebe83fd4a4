/*
 * Immutable snapshot of a file's name, size and path as returned by a file system. The byte count
 * is converted to a ByteMeasure when the snapshot is built.
 */
namespace Peldevio.Infrastructure.IO.FileSystems
{
    public struct FileInfo : IPathedObject
    {
        public readonly string Name;
        public readonly ByteMeasure Size;
        public readonly string Path;

        public FileInfo(string name, long sizeBytes, string path)
        {
            Name = name;
            Size = ByteMeasure.FromBytes(sizeBytes);
            Path = path;
        }

        string IPathedObject.Path
        {
            get { return Path; }
        }
    }
}
