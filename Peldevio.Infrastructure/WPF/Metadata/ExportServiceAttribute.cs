/*
 * MEF export attribute that registers the decorated class or method under a contract type. As a
 * metadata attribute, it also publishes its ServiceType property as export metadata, which
 * importers read through IExportServiceMetadata.
 */
using System;
using System.ComponentModel.Composition;

namespace Peldevio.Infrastructure.WPF.Metadata
{
	/// <summary>
	/// Attribute indicating that the decorated element should exported as a service
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class ExportServiceAttribute : ExportAttribute, IExportServiceMetadata
	{
		private readonly ServiceType _serviceType;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExportServiceAttribute" /> class.
		/// </summary>
		/// <param name="contractType">The contract type.</param>
		/// <param name="serviceType">Type of the service.</param>
		public ExportServiceAttribute(Type contractType, ServiceType serviceType)
			: base(contractType)
		{
			_serviceType = serviceType;
		}

		/// <summary>
		/// Gets the type of the service.
		/// </summary>
		public ServiceType ServiceType
		{
			// The property name serves as the metadata key, so it must match the member on the
			// metadata view.
			get { return _serviceType; }
		}
	}
}
