/*
 * Wraps a WCF channel in a transparent proxy that keeps working after the channel faults.
 * ProxiedChannel acts as both the proxy's target and its handler. Every call is forwarded by
 * reflection to the channel it holds at that moment, and a faulted channel is replaced with a
 * fresh one from the same factory. Depending on failFast, errors come back either as a logged
 * single retry that returns the return type's default, or as ServiceException and
 * FailedConnectionException. The caller receives the proxy plus a separate disposal token.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Common.Logging;
using Peldevio.Infrastructure.Patterns.Disposal;
using Peldevio.Infrastructure.Utilities.Proxy;
using Peldevio.Infrastructure.WCF.Patterns;

namespace Peldevio.Infrastructure.WCF.Reliability
{
	/// <summary>
	/// A factory class for creating a WCF proxy, that provides connection fault handling and notifications.
	/// </summary>
	public static class ChannelProxyFactory
	{
		internal sealed class ProxiedChannel<TChannel> : AbstractDisposable, IDynamicProxyHandler where TChannel : class
		{
			private readonly ILog _logger = LogManager.GetLogger(typeof(TChannel));

			private readonly string _address;
			private readonly ChannelFactory<TChannel> _channelFactory;
			private readonly bool _failFast;
			private TChannel _channel;

			public ProxiedChannel(string address, ChannelFactory<TChannel> channelFactory, bool failFast)
				: this(address, channelFactory.CreateChannel(), channelFactory, failFast)
			{
			}

			public ProxiedChannel(string address, TChannel channel, ChannelFactory<TChannel> channelFactory, bool failFast)
			{
				_address = address;
				_channel = channel;
				_channelFactory = channelFactory;
				_failFast = failFast;

				CommunicationObject.Faulted += OnFaulted;
			}

			public TChannel Channel
			{
				get { return _channel; }
			}

			public ICommunicationObject CommunicationObject
			{
				get { return Channel as ICommunicationObject; }
			}

			void OnFaulted(object sender, EventArgs args)
			{
				try
				{
					// Detach from and abort the current channel, and then create a new
					// channel in its place.
					CommunicationObject.Faulted -= OnFaulted;
					CommunicationObject.Abort();
					// The factory is reused, so the replacement channel has the same address,
					// binding and, for duplex, the same callback instance.
					_channel = _channelFactory.CreateChannel();
					// Subscribing to the new channel's Faulted event keeps recovery going for
					// every later fault, not just the first.
					CommunicationObject.Faulted += OnFaulted;
					// A subscription service drops the faulted session's subscription, so the
					// new channel subscribes again.
					var subscription = Channel as ISubscriptionService;
					if (subscription != null) subscription.Subscribe();
				}
				catch (CommunicationException ex)
				{
					_logger.Error("An error occurred during IPC communication.", ex);
				}
			}

			protected override void Dispose(bool managed)
			{
				if (managed)
				{
					var subscription = Channel as ISubscriptionService;
					if (subscription != null)
					{
						try
						{
							// Unsubscribe runs while the channel is still open, so the service
							// drops this client's callback before the connection closes. A failure
							// here does not prevent the close.
							subscription.Unsubscribe();
						}
						catch { }
					}

					try
					{
						CommunicationObject.Close();
					}
					catch
					{
						// Close throws on a faulted channel, so Abort is used to tear the channel
						// down instead.
						CommunicationObject.Abort();
					}

					_channelFactory.Abort();
				}
			}

			public object Invoke(IDynamicProxy source, System.Reflection.MethodBase method, object[] parameters)
			{
				try
				{
					// Reflection wraps any exception from the channel in
					// TargetInvocationException, which is why the fail-fast path inspects
					// InnerException.
					return method.Invoke(Channel, parameters);
				}
				catch (Exception e)
				{
					if (!_failFast)
					{
						_logger.Error("An error occurred whilst interacting with a service. Trying again, incase fault recovery has allowed the operation to succeed", e);
						try
						{
							// This retry reads Channel again, so it uses the replacement if
							// OnFaulted ran in the meantime. If the retry also fails, the call
							// returns the default of its return type.
							return method.Invoke(Channel, parameters);
						}
						catch (Exception e2)
						{
							_logger.Error("An error occurred whilst interacting with a service.", e2);
						}

						var returnType = ((System.Reflection.MethodInfo) method).ReturnType;
						return returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
					}

					var innerException = e.InnerException;
					if (innerException is EndpointNotFoundException)
					{
						// Example: with failFast true and no service listening, the inner
						// EndpointNotFoundException becomes a FailedConnectionException naming
						// this address. Any other inner error becomes a ServiceException.
						throw new FailedConnectionException(_address);
					}

					throw new ServiceException(innerException);
				}
			}
		}

		/// <summary>
		/// Builds a proxy object that wraps the specified channel interface 
		/// and provides notifications to actions.
		/// </summary>
		/// <typeparam name="TChannel">The channel type being wrapped.</typeparam>
		/// <param name="address">The address of the service to contact.</param>
		/// <param name="binding">The binding type used to communicate with the service.</param>
		/// <param name="failFast">Indicates whether communication should fail fast, or attempt once before notifying.</param>
		/// <param name="disposeToken">The disposable used to destroy the communication resources.</param>
		/// <returns></returns>
		public static TChannel CreateProxy<TChannel>(string address, Binding binding, bool failFast, out IDisposable disposeToken) where TChannel : class
		{
			var channelFactory = new ChannelFactory<TChannel>(binding, address);
			var proxy = new ProxiedChannel<TChannel>(address, channelFactory, failFast);
			disposeToken = proxy;

			// IDisposable is an allowed cast, but Dispose called on the proxy is routed through
			// Invoke to the current channel. The ProxiedChannel itself is released only through
			// disposeToken.
			return DynamicProxyFactory.CreateProxy<TChannel>(proxy, proxy, true, new[] { typeof(IDisposable), typeof(TChannel) });
		}

		/// <summary>
		/// Builds a proxy object that wraps the specified duplex channel interface, 
		/// and provides notifications to actions.
		/// </summary>
		/// <typeparam name="TChannel">The duplex channel type being wrapped.</typeparam>
		/// <param name="address">The address of the service to contact.</param>
		/// <param name="binding">The binding type used to communicate with the service.</param>
		/// <param name="callback">The callback object that receives messages from the service.</param>
		/// <param name="failFast">Indicates whether communication should fail fast, or attempt once before notifying.</param>
		/// <param name="disposeToken">The disposable used to destroy the communication resources.</param>
		/// <returns></returns>
		public static TChannel CreateDuplexProxy<TChannel>(string address, Binding binding, object callback, bool failFast, out IDisposable disposeToken) where TChannel : class
		{
			var channelFactory = new DuplexChannelFactory<TChannel>(callback, binding, address);
			var proxy = new ProxiedChannel<TChannel>(address, channelFactory, failFast);
			disposeToken = proxy;

			// Only TChannel is an allowed cast here. The callback object given to the factory
			// receives the service's calls on every channel the factory creates.
			return DynamicProxyFactory.CreateProxy<TChannel>(proxy, proxy, true, new[] { typeof(TChannel) });
		}
	}
}
