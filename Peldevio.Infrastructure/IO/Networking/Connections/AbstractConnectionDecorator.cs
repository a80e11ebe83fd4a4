/*
 * Base for connection wrappers. Every IConnection member forwards to the inner connection, and
 * derived classes override the virtual members to change just the behaviour they need. The
 * decorator disposes the inner connection only when constructed with ownsConnection; otherwise the
 * caller keeps responsibility for it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.IO.Networking.Connections
{
    public abstract class AbstractConnectionDecorator : AbstractDisposable, IConnection
    {
        private readonly IConnection _innerConnection;
        /// <summary>
        /// False by default, which leaves the inner connection's lifetime with the caller.
        /// </summary>
        private readonly bool _ownsConnection;

        protected AbstractConnectionDecorator(IConnection innerConnection, bool ownsConnection = false)
        {
            _innerConnection = innerConnection;
            _ownsConnection = ownsConnection;
        }

        protected IConnection InnerConnection
        {
            get { return _innerConnection; }
        }

        protected override void Dispose(bool managed)
        {
            if (managed && _ownsConnection)
            {
                _innerConnection.Dispose();
            }
        }

        public virtual bool Poll(int microseconds, SelectMode mode)
        {
            return _innerConnection.Poll(microseconds, mode);
        }

        public virtual EndPoint RemoteEndpoint
        {
            get { return _innerConnection.RemoteEndpoint; }
        }

        public virtual EndPoint LocalEndpoint
        {
            get { return _innerConnection.LocalEndpoint; }
        }

        /// <summary>
        /// The byte count comes straight from the inner connection.
        /// </summary>
        public virtual uint BytesAvailable
        {
            get { return _innerConnection.BytesAvailable; }
        }

        /// <summary>
        /// The timeout properties are not virtual, so a decorator cannot intercept them; reads and
        /// writes go straight to the inner connection.
        /// </summary>
        public TimeSpan ReceiveTimeout
        {
            get { return _innerConnection.ReceiveTimeout; }
            set { _innerConnection.ReceiveTimeout = value; }
        }

        /// <summary>
        /// The IAsyncResult comes from the inner connection and must be passed back to EndRead. A
        /// decorator that overrides BeginRead therefore has to keep EndRead consistent with it.
        /// </summary>
        public virtual IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return _innerConnection.BeginRead(buffer, offset, count, callback, state);
        }

        public virtual int Read(byte[] buffer, int offset, int count)
        {
            return _innerConnection.Read(buffer, offset, count);
        }

        public virtual int EndRead(IAsyncResult result)
        {
            return _innerConnection.EndRead(result);
        }

        public TimeSpan SendTimeout
        {
            get { return _innerConnection.SendTimeout; }
            set { _innerConnection.SendTimeout = value; }
        }

        public virtual IAsyncResult BeginSend(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return _innerConnection.BeginSend(buffer, offset, count, callback, state);
        }

        public virtual int Send(byte[] buffer, int offset, int count)
        {
            return _innerConnection.Send(buffer, offset, count);
        }

        public virtual int EndSend(IAsyncResult result)
        {
            return _innerConnection.EndSend(result);
        }

        public virtual bool IsConnected
        {
            get { return _innerConnection.IsConnected; }
        }
    }
}
