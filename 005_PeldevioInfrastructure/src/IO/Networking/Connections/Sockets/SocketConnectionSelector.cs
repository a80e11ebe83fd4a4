namespace Peldevio.Infrastructure.IO.Networking.Connections.Sockets
{
    /// <summary>
    /// Provides a socket-based implementation of <see cref="ConnectionSelector"/>.
    /// </summary>
    [Alpha]
    public sealed class SocketConnectionSelector : ConnectionSelector
    {
    }
}
