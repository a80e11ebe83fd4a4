using System.IO;
namespace Peldevio.Infrastructure.IO.FileSystems.Isolated {
	/// <summary>
	/// Represents a single isolated file
	/// </summary>
	public interface IIsolatedFile : IPathedObject {
		string Path {get;}
		Stream Open(FileAccess fileAccess);
	}
}
