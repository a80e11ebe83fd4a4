/*
 * Holds a proxy's target object, its handler, a strict flag and supported types.
 */
using System;
namespace Peldevio.Infrastructure.Utilities.Proxy {
	public interface IDynamicProxy {
		object Target {get; set;}
		IDynamicProxyHandler Handler {get; set;}
		bool Strict {get; set;}
		Type[] SupportedTypes {get; set;}
	}
}
