/*
 * Adapts a single delegate into a proxy handler, so a transparent proxy can be given interception
 * logic inline without a dedicated handler class. Each intercepted call is passed through
 * unchanged: the source proxy, the method and its arguments.
 */
using System;
using System.Reflection;

namespace Peldevio.Infrastructure.Utilities.Proxy
{
	/// <summary>
	/// An anonymous implementation of the <see cref="IDynamicProxyHandler"/> interface
	/// </summary>
	public sealed class AnonymousDynamicProxyHandler : IDynamicProxyHandler
	{
		private readonly Func<IDynamicProxy, MethodBase, object[], object> _invokeDelegate;

		/// <summary>
		/// Initializes a new instance of the <see cref="AnonymousDynamicProxyHandler"/> class.
		/// </summary>
		/// <param name="invokeDelegate">The invoke delegate.</param>
		public AnonymousDynamicProxyHandler(Func<IDynamicProxy, MethodBase, object[], object> invokeDelegate)
		{
			_invokeDelegate = invokeDelegate;
		}

		/// <summary>
		/// Handle the invocation of <paramref name="method"/> on the interface provided by <paramref name="source"/>.
		/// </summary>
		/// <param name="source">The proxy whose interface describes the <see cref="MethodBase"/> object passed in <paramref name="method"/>.</param>
		/// <param name="method">The method being invoked.</param>
		/// <param name="parameters">The parameters passed to the method.</param>
		/// <returns/>
		public object Invoke(IDynamicProxy source, MethodBase method, object[] parameters)
		{
			// The delegate's return value becomes the intercepted method's result. Any exception
			// the delegate throws propagates to whoever called the proxy.
			return _invokeDelegate.Invoke(source, method, parameters);
		}
	}
}
