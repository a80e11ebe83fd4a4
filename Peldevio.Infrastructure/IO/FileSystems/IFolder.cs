using System.Collections.Generic;
namespace Peldevio.Infrastructure.IO.FileSystems {
	/// <summary>
	/// Represents a single folder
	/// </summary>
	public interface IFolder : IPathedObject {
		/// <summary>
		/// Gets the relative path of the folder
		/// </summary>
		string Path {get;}
		/// <summary>
		/// Determines whether the given path references an existing file
		/// </summary>
		/// <param name="path">The path of the file to check, relative to this folder's path</param>
		/// <returns>True if the file exists; otherwise, false</returns>
		bool FileExists(string path);
		/// <summary>
		/// Determines whether the given path references an existing folder
		/// </summary>
		/// <param name="path">The path of the folder to check, relative to this folder's path</param>
		/// <returns>True if the folder exists; otherwise, false</returns>
		bool FolderExists(string path);
		/// <summary>
		/// Returns the file object at the given path
		/// </summary>
		/// <param name="path">The path of the file object to retrieve, relative to this folder's path</param>
		/// <param name="shouldCreate">True if the file should be created if it does not exist; otherwise, false</param>
		/// <returns>An object representing the file at the given path</returns>
		IFile GetFile(string path, bool shouldCreate = false);
		/// <summary>
		/// Moves a file
		/// </summary>
		/// <param name="from">The current location, relative to the current folder's path</param>
		/// <param name="to">The new location, relative to the current folder's path</param>
		void MoveFile(string from, string to);
		/// <summary>
		/// Copies a file
		/// </summary>
		/// <param name="from">The current location, relative to the current folder's path</param>
		/// <param name="to">The new location, relative to the current folder's path</param>
		void CopyFile(string from, string to);
		/// <summary>
		/// Deletes a file from the file system
		/// </summary>
		/// <param name="path">The path of the file to delete, relative to the current folder's path</param>
		void DeleteFile(string path);
		/// <summary>
		/// Returns the folder object at the given path
		/// </summary>
		/// <param name="path">The path of the folder object to retrieve, relative to this folder's path</param>
		/// <param name="shouldCreate">True if the folder should be created if it does not exist; otherwise, false</param>
		/// <returns>An object representing the folder at the given path</returns>
		IFolder GetFolder(string path, bool shouldCreate = false);
		/// <summary>
		/// Moves the given folder
		/// </summary>
		/// <param name="from">The current location, relative to this folder's path</param>
		/// <param name="to">The new location, relative to this folder's path</param>
		void MoveFolder(string from, string to);
		/// <summary>
		/// Creates a copy of a folder and its descendants
		/// </summary>
		/// <param name="from">The current location, relative to this folder's path</param>
		/// <param name="to">The new location, relative to this folder's path</param>
		void CopyFolder(string from, string to);
		/// <summary>
		/// Deletes a folder and all of its children from the file system
		/// </summary>
		/// <param name="path">The fully qualified path of the folder to delete relative to this folder's path</param>
		void DeleteFolder(string path);
		/// <summary>
		/// Returns all of the children in this folder that match the given pattern
		/// </summary>
		/// <param name="pattern">The search pattern to apply to the search</param>
		/// <returns>All files in this folder matching the given pattern</returns>
		IEnumerable<IFile> GetFolderContents(string pattern);
	}
}
