/*
 * Waits on all registered sockets at once through Socket.Select and reports which are ready. Each
 * registration's flags pick the lists its socket joins: Accept and Read share the read list, while
 * Write and Error have their own. Socket.Select trims those lists to the ready sockets, and each
 * registration whose socket remains in any of them becomes a Selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Peldevio.Infrastructure.IO.Networking.Connections.Sockets
{
    /// <summary>
    /// Provides a socket-based implementation of <see cref="ConnectionSelector"/>.
    /// </summary>
    [Alpha]
    public sealed class SocketConnectionSelector : ConnectionSelector
    {
        public override IEnumerable<ISelection> Select()
        {
            // A negative timeout makes Socket.Select wait until some socket is ready.
            return Select(-1);
        }

        public override IEnumerable<ISelection> Select(TimeSpan timeout)
        {
            // A tick is 100 nanoseconds, so dividing by 10 gives microseconds: one second is
            // 10,000,000 ticks and 1,000,000 microseconds.
            return Select((int) (timeout.Ticks / 10));
        }

        public override IEnumerable<ISelection> SelectNow()
        {
            return Select(0);
        }

        private IEnumerable<ISelection> Select(int microseconds)
        {
            var registrations = Registrations.ToArray();
            var read = SocketsFlagged(registrations, SelectionFlags.Accept | SelectionFlags.Read);
            var write = SocketsFlagged(registrations, SelectionFlags.Write);
            var error = SocketsFlagged(registrations, SelectionFlags.Error);

            // Socket.Select rejects three null lists, so with nothing registered the call is
            // skipped.
            if (read == null && write == null && error == null)
                return new ISelection[0];

            Socket.Select(read, write, error, microseconds);

            return registrations.Select(r => new Selection(r, read, write, error))
                                .Where(s => s.CanAccept || s.CanRead || s.CanWrite || s.HasError)
                                .ToArray();
        }

        private static List<Socket> SocketsFlagged(IEnumerable<Registration> registrations, SelectionFlags flags)
        {
            var sockets = registrations.Where(r => (r.Flags & flags) != 0).Select(r => SocketOf(r)).ToList();
            // Null, not an empty list, marks an unused list for Socket.Select.
            return sockets.Count > 0 ? sockets : null;
        }

        private static Socket SocketOf(Registration registration)
        {
            return ((ISocketProvider) registration.Selectable).Socket;
        }

        private sealed class Selection : ISelection
        {
            public Selection(Registration registration, List<Socket> read, List<Socket> write, List<Socket> error)
            {
                var socket = SocketOf(registration);
                var readable = read != null && read.Contains(socket);
                Object = registration.Selectable;
                // Both a pending accept and incoming data show as readable, so the registration's
                // own flags decide which one it reports.
                CanAccept = readable && (registration.Flags & SelectionFlags.Accept) != 0;
                CanRead = readable && (registration.Flags & SelectionFlags.Read) != 0;
                CanWrite = write != null && write.Contains(socket);
                HasError = error != null && error.Contains(socket);
            }

            public bool CanAccept { get; private set; }
            public bool CanRead { get; private set; }
            public bool CanWrite { get; private set; }
            public bool HasError { get; private set; }
            public ISelectable Object { get; private set; }
        }
    }
}
