/*
 * Supplies T values through Get; being covariant, it substitutes for factories of base types.
 */
namespace Peldevio.Infrastructure.Patterns.Creational {
	public interface IFactory<out T> {
		T Get();
	}
}
