namespace Peldevio.Infrastructure.WPF.Metadata {
	/// <summary>
	/// Represents an interface that defines service exports with registration intent
	/// </summary>
	public interface IExportServiceMetadata {
		/// <summary>
		/// Gets the preferred registration level of the service this metadata is used by
		/// </summary>
		ServiceType ServiceType {get;}
	}
}
