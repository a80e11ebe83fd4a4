/*
 * Gives an object a hook for initialization performed at design time.
 */
namespace Peldevio.Infrastructure.WPF.Patterns {
	public interface IDesignTimeAware {
		void DesignTimeInitialization();
	}
}
