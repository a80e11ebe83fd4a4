/*
 * Hashes an IFile's contents by reading the whole file into memory and passing the bytes to the
 * calculator's byte-array overload.
 */
namespace Peldevio.Infrastructure.Mathematics.Hashing
{
    using System.IO;
    using IO;
    using IO.FileSystems;

    /// <summary>
    /// Provides common extension methods for the <see cref="IHashCalculator"/> type.
    /// </summary>
    public static class HashCalculatorExtensions
    {
        /// <summary>
        /// Calculates the hash of the given <see cref="IFile"/>
        /// </summary>
        /// <param name="hashCalculator">The <see cref="IHashCalculator"/> to apply.</param>
        /// <param name="file">The <see cref="IFile"/> whose contents are hashed.</param>
        /// <returns>A <see cref="string"/> containing the hash.</returns>
        public static string CalculateHash(this IHashCalculator hashCalculator, IFile file)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            using (Stream fileStream = file.Open(FileAccess.Read))
            {
                // The copy moves 4 KB at a time, but the memory stream grows to the full file
                // size, so memory use matches the file length. An empty file hashes an empty
                // array.
                fileStream.Copy(memoryStream, ByteMeasure.FromKilobytes(4));

                // ToArray returns a new array exactly as long as the bytes written.
                var contents = memoryStream.ToArray();

                return hashCalculator.CalculateHash(contents);
            }
        }
    }
}
