/*
 * Declares an empty interface that has no members to implement.
 */
namespace Peldevio.Infrastructure.WPF.Metadata {
	public interface IExportViewModelMetadata {
	}
}
