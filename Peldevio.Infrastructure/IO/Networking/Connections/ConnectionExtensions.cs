/*
 * Blocking helpers over IConnection. They wait for incoming data, write or read a whole range
 * despite partial transfers, and drain input.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Peldevio.Infrastructure.IO.Networking.Connections
{
    public static class ConnectionExtensions
    {
        public static bool WaitForData(this IConnection connection, TimeSpan timeout)
        {
            if (connection.BytesAvailable > 0)
            {
                return true;
            }

            // Spins until data arrives or the timeout elapses, and returns false on timeout.
            // IsConnected is checked first, so a closed connection is not asked for its byte
            // count.
            return SpinWait.SpinUntil(() => connection.IsConnected && connection.BytesAvailable != 0, timeout);
        }

        public static void SendAll(this IConnection connection, ArraySegment<byte> buffer)
        {
            SendAll(connection, buffer.Array, buffer.Offset, buffer.Count);
        }

        public static void SendAll(this IConnection connection, byte[] buffer)
        {
            SendAll(connection, buffer, 0, buffer.Length);
        }

        public static void SendAll(this IConnection connection, byte[] buffer, int offset, int count)
        {
            int sent = 0;

            // Send may write fewer bytes than asked, so the loop advances by the amount sent. The
            // do-while makes at least one Send call even when count is 0.
            do
            {
                sent += connection.Send(buffer, offset + sent, count - sent);
            }
            while (sent < count);
        }

        public static ArraySegment<byte> ReadAll(this IConnection connection, ByteMeasure bufferSize)
        {
            var buffer = new byte[bufferSize.Bytes];
            var read = ReadAll(connection, buffer, 0, buffer.Length);
            // The segment covers only the bytes read. For a bufferSize of 1024 bytes and 300 bytes
            // received before Read returns 0, it spans 300 of the 1024.
            return new ArraySegment<byte>(buffer, 0, read);
        }

        public static int ReadAll(this IConnection connection, byte[] buffer)
        {
            return ReadAll(connection, buffer, 0, buffer.Length);
        }

        public static int ReadAll(this IConnection connection, byte[] buffer, int offset, int count)
        {
            int received = 0;

            do
            {
                int result = connection.Read(buffer, offset + received, count - received);

                // A result of zero or less ends the read early, so the returned total can be below
                // count.
                if (result <= 0)
                {
                    break;
                }

                received += result;
            }
            while (received < count);

            return received;
        }

        /// <summary>
        /// Reads and discards input in 4096-byte chunks until Read returns zero or less.
        /// </summary>
        public static void BurnUp(this IConnection connection)
        {
            var buffer = new byte[4096];

            while (connection.Read(buffer, 0, buffer.Length) > 0) ;
        }
    }
}
