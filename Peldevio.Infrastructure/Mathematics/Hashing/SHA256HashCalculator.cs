/*
 * Computes a SHA-256 digest of a byte array and returns it as lowercase hexadecimal text,
 * reporting HashType.SHA256 as its kind.
 */
namespace Peldevio.Infrastructure.Mathematics.Hashing
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;

    /// <summary>
    /// Provides an implementation of <see cref="IHashCalculator"/> which uses the SHA256 <see cref="HashAlgorithm"/>.
    /// </summary>
    public sealed class SHA256HashCalculator : IHashCalculator
    {
        /// <summary>
        /// Gets the <see cref="HashType"/> of the current <see cref="IHashCalculator"/>.
        /// </summary>
        public HashType HashType
        {
            get
            {
                return HashType.SHA256;
            }
        }

        /// <summary>
        /// Calculates a hash for the specified <see cref="Byte"/> array.
        /// </summary>
        /// <param name="contents">A <see cref="Byte"/> array of data.</param>
        /// <returns>A <see cref="String"/> containing the hash.</returns>
        public String CalculateHash(Byte[] contents)
        {
            // Creates a new algorithm object per call and disposes it at the end, so the
            // calculator holds no state between calls.
            using (var hash = SHA256.Create())
            {
                var data = hash.ComputeHash(contents);
                // Each of the 32 digest bytes becomes two lowercase hex digits, giving a
                // 64-character string. A byte of 10 becomes "0a" and 255 becomes "ff".
                return data.Aggregate(String.Empty, (current, digestByte) => current + String.Format("{0:x2}", digestByte));
            }
        }
    }
}
