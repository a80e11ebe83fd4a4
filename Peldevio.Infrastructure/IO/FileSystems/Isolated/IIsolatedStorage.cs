/*
 * Checks for and fetches isolated files by path; unlike IFileSystem, GetFile's shouldCreate
 * defaults to true.
 */
namespace Peldevio.Infrastructure.IO.FileSystems.Isolated {
	public interface IIsolatedStorage {
		bool FileExists(string path);
		IIsolatedFile GetFile(string path, bool shouldCreate = true);
	}
}
