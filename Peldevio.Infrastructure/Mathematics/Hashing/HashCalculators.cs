/*
 * Provides shared IHashCalculator instances and maps a HashType value to one of them; SHA256 is
 * the only type mapped.
 */
namespace Peldevio.Infrastructure.Mathematics.Hashing
{
    using System;

    /// <summary>
    /// Provides access to common <see cref="IHashCalculator"/> implementations.
    /// </summary>
    public static class HashCalculators
    {
        /// <summary>
        /// Gets the <see cref="SHA256HashCalculator"/>.
        /// </summary>
        public static readonly IHashCalculator SHA256 = new SHA256HashCalculator();

        /// <summary>
        /// Selects the correct calculator based on desired <see cref="HashType"/>
        /// </summary>
        public static IHashCalculator Select(HashType hashType)
        {
            // Every HashType other than SHA256 falls through to the exception below. A new
            // calculator therefore needs a case here as well as a field.
            switch (hashType)
            {
                case HashType.SHA256:
                    // Always returns the single shared instance. It builds its algorithm object
                    // inside each call and keeps no state of its own.
                    return SHA256;
                default:
                    break;
            }

            // The message shows the enum's name, or its number when the value has no name.
            throw new InvalidOperationException("Unrecognized hash type: " + hashType);
        }
    }
}
