/*
 * Shared message broker. Objects register methods under message names, and NotifyColleagues calls
 * every still-live method registered for a name. Registering an object scans its methods for sink
 * attributes and returns a token that removes exactly those entries; registering a delegate
 * returns no token. The message map holds every entry's target weakly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Peldevio.Infrastructure.WPF.Metadata;

namespace Peldevio.Infrastructure.WPF.Mediation
{
	/// <summary>
	/// The shared creation policy gives one mediator per composition container, so all importers
	/// use the same map.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(typeof(IMediator), ServiceType.Both)]
	internal sealed class Mediator : IMediator
	{
		private readonly MediatorMessageMap _invocationList = new MediatorMessageMap();

		private sealed class Registration : IDisposable
		{
			private MediatorMessageMap _invocationList;
			private IEnumerable<KeyValuePair<string, WeakDelegate>> _registeredActions;

			public Registration(MediatorMessageMap invocationList, IEnumerable<KeyValuePair<string, WeakDelegate>> registeredActions)
			{
				_invocationList = invocationList;
				_registeredActions = registeredActions;
			}

			public void Dispose()
			{
				foreach (var registeredAction in _registeredActions)
				{
					_invocationList.RemoveDelegate(registeredAction.Key, registeredAction.Value);
				}

				_registeredActions = null;
				_invocationList = null;
			}
		}

		/// <summary>
		/// Registers the specified target.
		/// </summary>
		public IDisposable Register(object target)
		{
			// Any methods on this type that have the MediatorMessageSink attribute
			// will be a sink for that message.
			var messageSinks =
				from methodInfo in target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
				from attribute in methodInfo.GetAttributes<MediatorMessageSinkAttribute>(false)
				select new KeyValuePair<string, WeakDelegate>(attribute.Message, _invocationList.AddDelegate(attribute.Message, target, methodInfo));

			// ToList forces the query now, so AddDelegate runs once per attribute at registration.
			// The token therefore holds the same WeakDelegate instances that were added.
			return new Registration(_invocationList, messageSinks.ToList());
		}

		/// <summary>
		/// Notifies the colleagues.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="message">The message.</param>
		/// <param name="parameters">The parameters.</param>
		public void NotifyColleagues<T>(string message, params T[] parameters)
		{
			var actions = _invocationList.GetActions(message);
			if (actions != null)
			{
				// The whole parameters array is passed to each handler as a single argument.
				actions.ForEach(action => action.DynamicInvoke(new object[] { parameters }));
			}
		}

		/// <summary>
		/// Registers the specified message.
		/// </summary>
		public void Register(string message, Delegate callback)
		{
			_invocationList.AddDelegate(message, callback.Target, callback.Method);
		}
	}
}
