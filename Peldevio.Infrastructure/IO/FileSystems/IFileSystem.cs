namespace Peldevio.Infrastructure.IO.FileSystems {
	/// <summary>
	/// Represents a generic file system
	/// </summary>
	public interface IFileSystem {
		/// <summary>
		/// Determines whether the given path references an existing file
		/// </summary>
		/// <param name="path">The absolute path of the file to check</param>
		/// <returns>True if the file exists; otherwise, false</returns>
		bool FileExists(string path);
		/// <summary>
		/// Determines whether the given path references an existing folder
		/// </summary>
		/// <param name="path">The absolute path of the folder to check</param>
		/// <returns>True if the folder exists; otherwise, false</returns>
		bool FolderExists(string path);
		/// <summary>
		/// Returns metadata about a file at the given path
		/// </summary>
		/// <param name="path">The absolute path of the file to retrieve</param>
		/// <returns>An object containing metadata about the given file</returns>
		FileInfo GetFileInfo(string path);
		/// <summary>
		/// Returns metadata about a folder at the given path
		/// </summary>
		/// <param name="path">The absolute path of the folder to retrieve</param>
		/// <returns>An object containing metadata about the given folder</returns>
		FolderInfo GetFolderInfo(string path);
		/// <summary>
		/// Returns the file object at the given path
		/// </summary>
		/// <param name="path">The absolute path of the file object to retrieve</param>
		/// <param name="shouldCreate">True if the file should be created if it does not exist; otherwise, false</param>
		/// <returns>An object representing the file at the given path</returns>
		IFile GetFile(string path, bool shouldCreate = false);
		/// <summary>
		/// Returns the folder object at the given path
		/// </summary>
		/// <param name="path">The absolute path of the folder object to retrieve</param>
		/// <param name="shouldCreate">True if the folder should be created if it does not exist; otherwise, false</param>
		/// <returns>An object representing the folder at the given path</returns>
		IFolder GetFolder(string path, bool shouldCreate = false);
	}
}
