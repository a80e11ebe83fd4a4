/*
 * Keeps the set of WCF duplex callback channels for clients that called Subscribe, and lets
 * derived services broadcast to them. Subscribe and Unsubscribe must run inside a service
 * operation, because they take the caller's channel from the current operation context.
 * InvokeCallback runs an action against each stored channel and drops any channel that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Common.Logging;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.WCF.Patterns
{
	/// <summary>
	/// The abstract base implementation of the <see cref="ISubscriptionService"/> interface.
	/// </summary>
	/// <typeparam name="TCallback">The type of the callback.</typeparam>
	public abstract class AbstractSubscriptionService<TCallback> : AbstractDisposable, ISubscriptionService where TCallback : class
	{
		private readonly ILog _logger = LogManager.GetLogger(typeof(AbstractSubscriptionService<TCallback>));
		/// <summary>
		/// Because this is a set, a client that subscribes twice with the same channel is held only
		/// once.
		/// </summary>
		private readonly HashSet<TCallback> _callbacks = new HashSet<TCallback>();

		/// <summary>
		/// Invokes an <see cref="Action" /> against all registered callbacks.
		/// </summary>
		protected void InvokeCallback(Action<TCallback> action)
		{
			// Iterates a copy taken under the lock, so removing a failed callback inside the loop
			// does not break the enumeration.
			List<TCallback> callbacks;
			lock (_callbacks) callbacks = _callbacks.ToList();
			foreach (var callback in callbacks)
			{
				try
				{
					action.Invoke(callback);
				}
				catch (Exception exception)
				{
					_logger.Error("An error occurred whilst invoking an operation against callbacks.", exception);
					// One failure is enough to drop a subscriber, which must call Subscribe again
					// to receive further callbacks.
					lock (_callbacks) _callbacks.Remove(callback);
				}
			}
		}

		/// <summary>
		/// Subscribes the invoking callback channel.
		/// </summary>
		public void Subscribe()
		{
			TCallback callback;

			try
			{
				if ((callback = OperationContext.Current.GetCallbackChannel<TCallback>()) == null)
				{
					return;
				}

				lock (_callbacks)
				{
					_callbacks.Add(callback);
				}
			}
			catch (Exception exception)
			{
				// Errors are logged rather than rethrown, so the calling client sees the operation
				// succeed.
				_logger.Error("An error occurred whilst subscribing a callback.", exception);
			}
		}

		/// <summary>
		/// Unsubscribes the invoking callback channel.
		/// </summary>
		public void Unsubscribe()
		{
			TCallback callback;

			try
			{
				if ((callback = OperationContext.Current.GetCallbackChannel<TCallback>()) == null)
				{
					return;
				}

				lock (_callbacks)
				{
					_callbacks.Remove(callback);
				}
			}
			catch (Exception exception)
			{
				_logger.Error("An error occurred whilst unsubscribing a callback.", exception);
			}
		}
	}
}
