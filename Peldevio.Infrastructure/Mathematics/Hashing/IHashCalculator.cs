/*
 * Computes a string hash of raw bytes with the algorithm its HashType reports.
 */
namespace Peldevio.Infrastructure.Mathematics.Hashing {
	public enum HashType {
		MD5,
		SHA1,
		SHA256
	}

	public interface IHashCalculator {
		HashType HashType {get;}
		string CalculateHash(byte[] contents);
	}
}
