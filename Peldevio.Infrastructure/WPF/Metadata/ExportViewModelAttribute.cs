using System;
using System.ComponentModel.Composition;

namespace Peldevio.Infrastructure.WPF.Metadata
{
	/// <summary>
	/// Attribute indicating that the decorated element should be exported as a view model
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class ExportViewModelAttribute : ExportAttribute, IExportViewModelMetadata
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExportViewModelAttribute" /> class.
		/// </summary>
		public ExportViewModelAttribute(string contractName)
			: base(contractName)
		{
		}
	}
}
