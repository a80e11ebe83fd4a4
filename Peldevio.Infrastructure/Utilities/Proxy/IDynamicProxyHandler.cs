/*
 * Receives a proxied call's source, method and arguments, and returns an object for it.
 */
using System.Reflection;
namespace Peldevio.Infrastructure.Utilities.Proxy {
	public interface IDynamicProxyHandler {
		object Invoke(IDynamicProxy source, MethodBase method, object[] parameters);
	}
}
