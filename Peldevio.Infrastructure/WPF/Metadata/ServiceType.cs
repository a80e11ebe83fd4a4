namespace Peldevio.Infrastructure.WPF.Metadata {
	/// <summary>
	/// Represents an enumeration of service registration levels
	/// </summary>
	public enum ServiceType {
		RunTime,
		DesignTime,
		Both
	}
}
