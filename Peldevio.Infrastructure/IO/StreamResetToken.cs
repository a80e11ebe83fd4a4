/*
 * Remembers a stream's position when created and restores it when disposed, so a using block can
 * read ahead and then rewind, as in using (new StreamResetToken(stream)) { read a header }. The
 * stream must support seeking, because both the constructor and Dispose use Position.
 */
namespace Peldevio.Infrastructure.IO
{
    using System;
    using System.IO;

    /// <summary>
    /// Provides <see cref="IDisposable"/> support for resetting a <see cref="Stream"/>'s position once set to a different value.
    /// </summary>
    public struct StreamResetToken : IDisposable
    {
        private readonly Stream _stream;
        private readonly Int64 _position;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamResetToken"/> type.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> to reset.</param>
        public StreamResetToken(Stream stream)
        {
            _stream = stream;
            // Captured immediately, so this is the position Dispose restores. A non-seekable
            // stream throws NotSupportedException here.
            _position = stream.Position;
        }

        /// <summary>
        /// Resets the wrapped <see cref="Stream"/>'s position.
        /// </summary>
        public void Dispose()
        {
            // Because this is a struct, every copy made before disposal restores the same saved
            // position. Each Dispose call sets the position again.
            _stream.Position = _position;
        }
    }
}
