/*
 * Builds transparent proxies for method interception. Each shorter overload fills in defaults and
 * passes the call on; the last overload builds the DynamicProxy and casts its transparent proxy to
 * T. The defaults are non-strict casting and an empty list of supported types, so the shorter
 * overloads produce proxies that accept any interface cast.
 */
using System;

namespace Peldevio.Infrastructure.Utilities.Proxy
{
	/// <summary>
	/// A class for generating <see cref="DynamicProxy"/> instances for dynamic method interception.
	/// </summary>
	public static class DynamicProxyFactory
	{
		/// <summary>
		/// Creates a transparent proxy for a <see cref="IDynamicProxyHandler"/>.
		/// </summary>
		/// <typeparam name="T">The type of proxy to create.</typeparam>
		/// <param name="target"></param>
		/// <param name="handler">The <see cref="IDynamicProxyHandler"/> instance to proxy for.</param>
		/// <returns>A transparent proxy of type T: RealProxy</returns>
		public static T CreateProxy<T>(object target, IDynamicProxyHandler handler)
		{
			// Non-strict by default, so target plays no part in cast checks and matters only to
			// the handler.
			return CreateProxy<T>(target, handler, false);
		}

		/// <summary>
		/// Creates a transparent proxy for a <see cref="IDynamicProxyHandler"/>.
		/// </summary>
		/// <typeparam name="T">The type of proxy to create.</typeparam>
		/// <param name="target"></param>
		/// <param name="handler">The <see cref="IDynamicProxyHandler"/> instance to proxy for.</param>
		/// <param name="strict">Indicates whether type casting should be strictly defined to the values of the <see cref="IDynamicProxy.SupportedTypes" /> property.</param>
		/// <returns>
		/// A transparent proxy of type T: RealProxy
		/// </returns>
		public static T CreateProxy<T>(object target, IDynamicProxyHandler handler, bool strict)
		{
			return CreateProxy<T>(target, handler, strict, new Type[0]);
		}

		/// <summary>
		/// Creates a transparent proxy for a <see cref="IDynamicProxyHandler"/>.
		/// </summary>
		/// <typeparam name="T">The type of proxy to create.</typeparam>
		/// <param name="target">The object being the target of invocation. Used if the allowed casting types include more than <typeparamref name="T"/>.</param>
		/// <param name="handler">The <see cref="IDynamicProxyHandler"/> instance to proxy for.</param>
		/// <param name="strict">Indicates whether type casting should be strictly defined to the values of the <see cref="IDynamicProxy.SupportedTypes" /> property.</param>
		/// <param name="supportedTypes">The array of types that this instance is cast-able to if <paramref name="strict"/> is true.</param>
		/// <returns>
		/// A transparent proxy of type T: RealProxy
		/// </returns>
		public static T CreateProxy<T>(object target, IDynamicProxyHandler handler, bool strict, Type[] supportedTypes)
		{
			// DynamicProxy never calls target directly. Target serves the cast checks and whatever
			// the handler does with it.
			var proxy = new DynamicProxy(target, handler, strict, supportedTypes);
			// This cast goes through CanCastTo. With strict true, T must be listed in
			// supportedTypes or implemented by target; otherwise the cast throws
			// InvalidCastException.
			return (T)proxy.GetTransparentProxy();
		}
	}
}
