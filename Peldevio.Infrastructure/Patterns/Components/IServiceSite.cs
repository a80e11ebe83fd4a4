using System.Collections.Generic;
using System.ComponentModel.Design;
namespace Peldevio.Infrastructure.Patterns.Components {
	/// <summary>
	/// Provides shared services for a set of components
	/// </summary>
	public interface IServiceSite {
		/// <summary>
		/// Gets all of the components registered to this site
		/// </summary>
		IEnumerable<IComponent> Components {get;}
		/// <summary>
		/// Gets the container of services that this site makes available to its components
		/// </summary>
		IServiceContainer Services {get;}
	}
}
