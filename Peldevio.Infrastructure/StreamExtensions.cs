/*
 * Extends Stream with reads and writes over ArraySegment buffers, a chunked read sequence,
 * blocking copy loops, and Task wrappers over the Begin/End asynchronous pattern. CopyAsync yields
 * a read task and then a write task for each chunk, over one shared buffer. The caller, such as
 * TaskFactoryExtensions.FromSequence, must finish each task before asking for the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Peldevio.Infrastructure.IO;

namespace Peldevio.Infrastructure
{    
    public static class StreamExtensions
    {
        public static IEnumerable<ArraySegment<byte>> AsEnumerable(this Stream stream, int bufferSize = 2048)
        {
            // One buffer serves every iteration, so each yielded segment is overwritten by the
            // next read and must be used or copied before moving on.
            byte[] buffer = new byte[bufferSize];
            while (true)
            {
                int bytesRead = stream.Read(buffer, 0, buffer.Length);
                if (bytesRead <= 0)
                    yield break;
                yield return new ArraySegment<byte>(buffer, 0, bytesRead);
            }
        }

        public static int Read(this Stream stream, ArraySegment<byte> buffer)
        {
            return stream.Read(buffer.Array, buffer.Offset, buffer.Count);
        }

        public static void Write(this Stream stream, ArraySegment<byte> buffer)
        {
            Write(stream, buffer, buffer.Count);
        }

        public static void Write(this Stream stream, ArraySegment<byte> buffer, int count)
        {
            stream.Write(buffer.Array, buffer.Offset, count);
        }

        public static void Copy(this Stream source, Stream destination)
        {
            // The default buffer is 4 KB, that is 4096 bytes.
            Copy(source, destination, ByteMeasure.FromKilobytes(4));
        }

        public static void Copy(this Stream source, Stream destination, ByteMeasure bufferSize)
        {
            Copy(source, destination, new ArraySegment<byte>(new byte[bufferSize.Bytes]));
        }

        public static void Copy(this Stream source, Stream destination, ArraySegment<byte> buffer)
        {
            int bytesRead;
            // Reading stops only when Read returns zero at the end of the source, and each pass
            // writes exactly the bytes just read.
            while ((bytesRead = source.Read(buffer.Array, buffer.Offset, buffer.Count)) > 0)
                destination.Write(buffer.Array, buffer.Offset, bytesRead);
        }

        public static Task<int> ReadAsync(this Stream stream, byte[] buffer, int offset, int count)
        {
            // FromAsync calls BeginRead at once and completes the task with the byte count from
            // EndRead.
            return Task<int>.Factory.FromAsync
                (
                    stream.BeginRead,
                    stream.EndRead,
                    buffer,
                    offset,
                    count,
                    null
                );
        }

        public static Task<int> ReadAsync(this Stream stream, ArraySegment<byte> buffer)
        {
            return ReadAsync(stream, buffer.Array, buffer.Offset, buffer.Count);
        }

        public static Task WriteAsync(this Stream stream, byte[] buffer, int offset, int count)
        {
            return Task.Factory.FromAsync
            (
                stream.BeginWrite,
                stream.EndWrite,
                buffer,
                offset,
                count,
                null
            );
        }

        public static Task WriteAsync(this Stream stream, ArraySegment<byte> buffer)
        {
            return WriteAsync(stream, buffer.Array, buffer.Offset, buffer.Count);
        }

        public static IEnumerable<Task> CopyAsync(this Stream source, Stream destination)
        {
            return CopyAsync(source, destination, ByteMeasure.FromKilobytes(4));
        }

        public static IEnumerable<Task> CopyAsync(this Stream source, Stream destination, ByteMeasure bufferSize)
        {
            return CopyAsync(source, destination, new ArraySegment<byte>(new byte[bufferSize.Bytes]));
        }

        public static IEnumerable<Task> CopyAsync(this Stream source, Stream destination, ArraySegment<byte> buffer)
        {
            while (true)
            {
                Task<int> copyAsync = ReadAsync(source, buffer);
                yield return copyAsync;
                // Reading Result blocks until the read has finished, and a count of zero ends the
                // sequence after that read task.
                if (copyAsync.Result == 0)
                    yield break;
                // The write reuses the read buffer, so it must complete before the next item is
                // requested, or the following read may overwrite bytes not yet written.
                yield return WriteAsync(destination, new ArraySegment<byte>(buffer.Array, buffer.Offset, copyAsync.Result));
            }
        }
    }
}
