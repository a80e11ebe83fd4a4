/*
 * Looks up a single MEF export by contract name or by service type without creating the part. The
 * caller reads Export.Value to get the instance. Both methods return null when nothing matches.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;

namespace Peldevio.Infrastructure.WPF.Patterns
{
	internal static class CompositionContainerExtensions
	{
		/// <summary>
		/// Obtains a view model by its contract name.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="contractName">The contract name.</param>
		public static Export GetViewModelByContract(this CompositionContainer container, string contractName)
		{
			// ZeroOrMore cardinality means zero or several matches raise no exception.
			// CreationPolicy.Any accepts both shared and non-shared parts.
			var definition = new ContractBasedImportDefinition(contractName, null, null, ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any);
			return container.GetExports(definition).FirstOrDefault(e => e.Definition.ContractName.Equals(contractName));
		}

		/// <summary>
		/// Obtains a service type, by its associated service type.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="serviceType">Type of the service.</param>
		public static Export GetServiceByContract(this CompositionContainer container, System.Type serviceType)
		{
			// The type identity is the contract name that ExportAttribute uses for a contract
			// type, so this finds exports declared with that type. If several match, the first one
			// wins.
			var derivedType = AttributedModelServices.GetTypeIdentity(serviceType);
			var definition = new ContractBasedImportDefinition(derivedType, derivedType, null, ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any);

			return container.GetExports(definition).FirstOrDefault();
		}
	}
}
