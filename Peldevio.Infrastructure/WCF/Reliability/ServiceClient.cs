/*
 * Owns one fault-recovering connection to a service. The constructor builds the proxied channel
 * and keeps its disposal token, and Channel exposes the proxy for calls. Disposing the client
 * unsubscribes and closes the underlying channel.
 */
using System;
using System.ServiceModel.Channels;
using Peldevio.Infrastructure.Patterns.Disposal;
using Peldevio.Infrastructure.WCF.Patterns;

namespace Peldevio.Infrastructure.WCF.Reliability
{
	/// <summary>
	/// A disposable container around a reliable connection to a WCF service, automatically handling failiure and subscription.
	/// </summary>
	/// <typeparam name="TChannel">The interface type of the WCF channel.</typeparam>
	public sealed class ServiceClient<TChannel> : AbstractDisposable where TChannel : class
	{
		private readonly TChannel _channel;
		private readonly IDisposable _token;

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceClient{TChannel}"/> class.
		/// </summary>
		/// <param name="address">The address of the service to connect to.</param>
		/// <param name="binding">The binding to connect through.</param>
		/// <param name="failFast">Indicates whether the service client should fail-fast or not.</param>
		public ServiceClient(string address, Binding binding, bool failFast = true)
		{
			// Fail-fast is the default, so callers get ServiceException or
			// FailedConnectionException rather than null results. This is a non-duplex proxy with
			// no callback.
			_channel = ChannelProxyFactory.CreateProxy<TChannel>(address, binding, failFast, out _token);
		}

		/// <summary>
		/// Gets the channel.
		/// </summary>
		public TChannel Channel
		{
			get { return _channel; }
		}

		/// <summary>
		/// Disposes the managed and unmanaged resources of this instance.
		/// </summary>
		/// <param name="managed">Indicates whether the managed resources should be disposed.</param>
		protected override void Dispose(bool managed)
		{
			if (managed)
			{
				// Disposing the token rather than the proxy unsubscribes from the service and
				// closes the current channel.
				_token.Dispose();
			}
		}
	}
}
