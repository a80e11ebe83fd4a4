namespace Peldevio.Infrastructure.IO.FileSystems {
	/// <summary>
	/// Represents a file system object with an associated path
	/// </summary>
	public interface IPathedObject {
		/// <summary>
		/// Gets the path of the file system object
		/// </summary>
		string Path {get;}
	}
}
