/*
 * Lets a component reach the service site that shares services among components.
 */
namespace Peldevio.Infrastructure.Patterns.Components {
	public interface IComponent {
		IServiceSite ServiceSite {get;}
	}
}
