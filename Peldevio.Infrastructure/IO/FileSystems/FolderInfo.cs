/*
 * Immutable name and path of a folder. IPathedObject.Path is implemented explicitly because the
 * public field already uses the name Path.
 */
namespace Peldevio.Infrastructure.IO.FileSystems
{
    public struct FolderInfo : IPathedObject
    {
        public readonly string Name;
        public readonly string Path;

        public FolderInfo(string name, string path)
        {
            Name = name;
            Path = path;
        }

        string IPathedObject.Path
        {
            get { return Path; }
        }
    }
}
