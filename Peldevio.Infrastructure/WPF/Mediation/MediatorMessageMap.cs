/*
 * Thread-safe map from a message name to weakly held handlers, which the mediator uses to add,
 * remove and look up message sinks. Every access locks the inner map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Peldevio.Infrastructure.Collections;

namespace Peldevio.Infrastructure.WPF.Mediation
{
	internal sealed class MediatorMessageMap
	{
		private readonly MultiDictionary<string, WeakDelegate> _map = new MultiDictionary<string, WeakDelegate>();

		/// <summary>
		/// Adds the delegate.
		/// </summary>
		public WeakDelegate AddDelegate(string message, object target, MethodInfo method)
		{
			lock (_map)
			{
				var weakDelegate = new WeakDelegate(target, method);
				_map.Add(message, weakDelegate);

				// The WeakDelegate is returned so a caller can later remove this exact entry.
				return weakDelegate;
			}
		}

		/// <summary>
		/// Removes the specified message.
		/// </summary>
		public void RemoveDelegate(string message, WeakDelegate toRemove)
		{
			lock (_map)
			{
				if (_map.ContainsKey(message))
				{
					_map.Remove(message, toRemove);
				}
			}
		}

		/// <summary>
		/// Gets the actions.
		/// </summary>
		public IEnumerable<Delegate> GetActions(string message)
		{
			var actions = Enumerable.Empty<Delegate>();

			lock (_map)
			{
				if (_map.ContainsKey(message))
				{
					// The list is made under the lock, so dead targets are filtered out here and
					// the caller enumerates a copy.
					actions = _map[message].Where(weak => weak.IsAlive).Select(weak => weak.Get()).ToList();

					if (_map[message].Count == 0)
					{
						// Drops the message key once it has no entries left.
						_map.Remove(message);
					}
				}
			}

			return actions;
		}
	}
}
