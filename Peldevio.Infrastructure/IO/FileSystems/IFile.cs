using System.IO;
namespace Peldevio.Infrastructure.IO.FileSystems {
	/// <summary>
	/// Represents a single file
	/// </summary>
	public interface IFile : IPathedObject {
		/// <summary>
		/// Gets a value indicating the relative path of the file
		/// </summary>
		string Path {get;}
		/// <summary>
		/// Opens the file and returns a readable and/or writable stream to it
		/// </summary>
		/// <param name="fileAccess">The access flags of the file</param>
		/// <returns>A stream representing the file</returns>
		Stream Open(FileAccess fileAccess);
	}
}
