/*
 * Supplies integers one at a time through each call to Next.
 */
namespace Peldevio.Infrastructure.Mathematics {
	public interface IRandomGenerator {
		int Next();
	}
}
