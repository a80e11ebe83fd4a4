/*
 * Holds the three values a Socket constructor needs, the address family, socket type and protocol,
 * as an immutable struct. SocketConnectionFactory and SocketConnectionListener both use it. TcpIp4
 * is the common preset: IPv4 addressing with a stream socket over TCP. The fields are readonly and
 * set only by the constructor, so no copy can change after it is made.
 */
namespace Peldevio.Infrastructure.IO.Networking.Connections.Sockets
{
    using System.Net.Sockets;

    /// <summary>
    /// Describes details on how to generate a new <see cref="Socket"/>.
    /// </summary>
    public struct SocketCreationOptions
    {
        /// <summary>
        /// Gets an IPv4 TCP/IP socket creation options instance.
        /// </summary>
        public static readonly SocketCreationOptions TcpIp4 = new SocketCreationOptions(
            addressFamily: AddressFamily.InterNetwork,
            socketType: SocketType.Stream,
            protocolType: ProtocolType.Tcp);

        /// <summary>
        /// The <see cref="AddressFamily"/>.
        /// </summary>
        public readonly AddressFamily AddressFamily;

        /// <summary>
        /// The <see cref="SocketType"/>.
        /// </summary>
        public readonly SocketType SocketType;

        /// <summary>
        /// The <see cref="ProtocolType"/>.
        /// </summary>
        public readonly ProtocolType ProtocolType;

        /// <summary>
        /// Initializes an instance of the <see cref="SocketCreationOptions"/> type.
        /// </summary>
        /// <param name="addressFamily">The <see cref="AddressFamily"/>.</param>
        /// <param name="socketType">The <see cref="SocketType"/>.</param>
        /// <param name="protocolType">The <see cref="ProtocolType"/>.</param>
        public SocketCreationOptions(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
        {
            // Nothing here checks that the three values fit together. A mismatched set, such as a
            // datagram type with TCP, is accepted and only fails once a Socket is created from it.
            AddressFamily = addressFamily;
            SocketType = socketType;
            ProtocolType = protocolType;
        }
    }
}
