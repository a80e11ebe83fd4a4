/*
 * Thread-safe pool of byte arrays of one fixed length. The constructor prefills minimumSize
 * buffers. Allocate reuses a queued buffer or makes a new one, so it never refuses a request.
 * Release clears a buffer and requeues it while fewer than maximumSize are held, and drops it
 * otherwise.
 */
using System;
using System.Collections.Concurrent;
using Peldevio.Infrastructure.Collections;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.IO
{
    public sealed class FixedSizeBufferPool : AbstractDisposable, IPool<byte[]>
    {
        private readonly int _maximumSize;
        private readonly ByteMeasure _bufferSize;
        private readonly ConcurrentQueue<byte[]> _availableBuffers = new ConcurrentQueue<byte[]>();

        public FixedSizeBufferPool(int minimumSize, int maximumSize, ByteMeasure bufferSize)
        {
            _maximumSize = maximumSize;
            _bufferSize = bufferSize;

            for (int i = 0; i < minimumSize; i++)
            {
                _availableBuffers.Enqueue(CreateBuffer());
            }
        }

        private byte[] CreateBuffer()
        {
            return new byte[_bufferSize.Bytes];
        }

        protected override void Dispose(bool managed)
        {
            if (managed)
            {
                while (_availableBuffers.Count > 0)
                {
                    byte[] buffer;
                    _availableBuffers.TryDequeue(out buffer);
                }
            }
        }

        public byte[] Allocate()
        {
            byte[] buffer;

            // The Count test skips the dequeue attempt on an empty queue. If TryDequeue still
            // fails, Allocate falls back to a new buffer.
            if (_availableBuffers.Count > 0 && _availableBuffers.TryDequeue(out buffer))
            {
                return buffer;
            }

            return CreateBuffer();
        }

        public void Release(byte[] buffer)
        {
            // Arrays of any other length are rejected so that every pooled buffer keeps the fixed
            // size.
            if (buffer.Length != _bufferSize.Bytes)
            {
                throw new ArgumentException("The specified buffer is not equal to the fixed size buffer length.");
            }

            // Zeroing stops one holder's bytes from reaching the next holder.
            Array.Clear(buffer, 0, buffer.Length);

            if (_availableBuffers.Count < _maximumSize)
            {
                _availableBuffers.Enqueue(buffer);
            }
        }
    }
}
