/*
 * Sends each intercepted call to a list of targets of one type, running the method on every target
 * in list order. A method that returns void is broadcast and yields null. A method whose return
 * type implements IEnumerable yields the items of every target's result, in an array or a list of
 * the return type's element type. Any other return type is rejected before any target is invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Peldevio.Infrastructure.Utilities.Proxy
{
	/// <summary>
	/// Implementation of the <see cref="IDynamicProxyHandler" /> interface that provides aggregation of method invocation results.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public sealed class DynamicAggregatorProxy<T> : IDynamicProxyHandler
	{
		private readonly List<T> _targets;

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicAggregatorProxy{T}" /> class.
		/// </summary>
		/// <param name="targets">The targets.</param>
		public DynamicAggregatorProxy(params T[] targets)
		{
			_targets = new List<T>(targets);
		}

		/// <summary>
		/// A collection of the instance that are the targets of method invocation.
		/// </summary>
		public ICollection<T> Targets
		{
			get { return _targets; }
		}

		/// <summary>
		/// Only void or IEnumerable return types pass. A string return also passes, because string
		/// implements IEnumerable.
		/// </summary>
		private static void ValidateReturnType(Type returnType)
		{
			if (returnType != typeof(void) && !typeof(IEnumerable).IsAssignableFrom(returnType))
			{
				throw new InvalidOperationException("The method being invoked does not expose an aggregateable return value.");
			}
		}

		private IEnumerable ExecuteAndAggregate(MethodInfo method, object[] parameters)
		{
			// Two targets that each return a three-item list give one list of six items.
			var elementType = method.ReturnType.IsArray
				? method.ReturnType.GetElementType()
				: method.ReturnType.GetInterfaces().Concat(new[] { method.ReturnType })
					.Where(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
					.Select(type => type.GetGenericArguments()[0]).FirstOrDefault() ?? typeof(object);
			var results = (IList) Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
			foreach (var target in _targets)
			{
				foreach (var item in (IEnumerable) method.Invoke(target, parameters)) results.Add(item);
			}

			if (!method.ReturnType.IsArray) return results;
			var array = Array.CreateInstance(elementType, results.Count);
			results.CopyTo(array, 0);
			return array;
		}

		private void Execute(MethodBase method, object[] parameters)
		{
			// If a target throws, the loop stops and later targets are not called. Reflection
			// delivers the error wrapped in a TargetInvocationException.
			_targets.ForEach(target =>
			{
				method.Invoke(target, parameters);
			});
		}

		/// <summary>
		/// Invokes the specified source.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="method">The method.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		public object Invoke(IDynamicProxy source, MethodBase method, object[] parameters)
		{
			var aggregate = false;

			var methodInfo = method as MethodInfo;
			if (methodInfo != null)
			{
				var returnType = methodInfo.ReturnType;

				ValidateReturnType(returnType);

				if (typeof(IEnumerable).IsAssignableFrom(returnType))
				{
					aggregate = true;
				}
			}

			if (aggregate)
			{
				return ExecuteAndAggregate(methodInfo, parameters);
			}

			Execute(method, parameters);
			return null;
		}
	}
}
