/*
 * A remoting RealProxy whose transparent proxy can be cast to interfaces and forwards every call
 * into an IDynamicProxyHandler. Calls declared by IDynamicProxy itself are answered by this
 * object, which lets a holder of the transparent proxy reach its Target, Handler and casting
 * settings. All other calls go to Handler along with the proxy, the method and the arguments.
 * CanCastTo decides which casts succeed, driven by Strict, Target and SupportedTypes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Peldevio.Infrastructure.Utilities.Proxy
{
	/// <summary>
	/// Implementation of <see cref="RealProxy"/> that wraps a component target with an interceptor that directs method calls to a delegate object versus the intended object target. 
	/// </summary>
	internal sealed class DynamicProxy : RealProxy, IDynamicProxy, IRemotingTypeInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicProxy"/> class.
		/// </summary>
		/// <param name="proxyHandler">The object that will handle requests in-lieu of the intended.</param>
		internal DynamicProxy(IDynamicProxyHandler proxyHandler)
			: this(null, proxyHandler)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicProxy"/> class.
		/// </summary>
		/// <param name="target">The object being the target of this instance.</param>
		/// <param name="proxyHandler">The object that will handle requests in-lieu of the target.</param>
		/// <param name="strict">Indicates whether type casting is allowed only to those declared in <paramref name="supportedTypes"/> or supported by <paramref name="target"/>.</param>
		/// <param name="supportedTypes">The collection of service types supported by this instance.</param>
		internal DynamicProxy(
			object target,
			IDynamicProxyHandler proxyHandler,
			bool strict = false,
			params Type[] supportedTypes)
			: base(typeof(IDynamicProxy))
		{
			// The base proxy is created for IDynamicProxy only, so every other interface is
			// admitted through CanCastTo. With the handler-only constructor, Target is null and
			// the params list is empty, which makes the proxy non-strict so it accepts any cast.
			Target = target;
			Handler = proxyHandler;
			Strict = strict;
			SupportedTypes = supportedTypes;
		}

		/// <summary>
		/// Creates the object reference for the <paramref name="type" />.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		/// <exception cref="System.NotSupportedException">CreateObjRef is not supported by DynamicProxy</exception>
		public override ObjRef CreateObjRef(Type type)
		{
			// Marshalling this proxy by reference always throws.
			throw new NotSupportedException("CreateObjRef is not supported by DynamicProxy");
		}

		/// <summary>
		/// Intercepts a remote message to an object instance. If the type referenced in <paramref name="message"/> is the type being proxied, it is handled
		/// by the <see cref="Handler"/> object. Otherwise, the proxy delegates to the target object that it was registered with at construction.
		/// </summary>
		/// <param name="message">A message to invoke on a remote object.</param>
		/// <returns/>
		public override IMessage Invoke(IMessage message)
		{
			// Every call on the transparent proxy arrives here as a method-call message. A message
			// of any other kind fails this cast.
			var methodCallMessage = new MethodCallMessageWrapper((IMethodCallMessage)message);
			var targetMethod = methodCallMessage.MethodBase;

			// Routing rule: members declared on IDynamicProxy run on this object through
			// reflection. Everything else goes to Handler, including methods declared on other
			// allowed interfaces such as IDisposable.
			object result = targetMethod.DeclaringType == typeof(IDynamicProxy) ?
				targetMethod.Invoke(this, methodCallMessage.Args) :
				Handler.Invoke(this, targetMethod, methodCallMessage.Args);

			// The result and the argument list go back in a ReturnMessage, carrying over the call
			// context. An exception from the handler is not caught here and reaches the caller.
			return new ReturnMessage(result, methodCallMessage.Args, methodCallMessage.ArgCount, methodCallMessage.LogicalCallContext, methodCallMessage);
		}

		/// <summary>
		/// Gets or sets the name of the type that is represented by the current instance.
		/// </summary>
		/// <returns>The name of the type that is represented by the current instance.</returns>
		public string TypeName
		{
			get
			{
				// TypeName belongs to IRemotingTypeInfo; the runtime may read it when it builds the
				// transparent proxy, so it names the proxied type. Setting it always throws.
				return GetProxiedType().AssemblyQualifiedName;
			}
			set
			{
				throw new NotSupportedException("TypeName is not supported.");
			}
		}

		/// <summary>
		/// When overridden in a derived class, queries the managed object being represented for a specific interface.
		/// </summary>
		/// <param name="toType">The <see cref="T:System.Type"/> of interface requested.</param>
		/// <param name="obj">The object being evaluated for casting.</param>
		/// <returns/>
		public bool CanCastTo(Type toType, object obj)
		{
			// Example: with Strict true, an IDisposable Target and SupportedTypes {T}, casts to
			// IDisposable or T succeed and any other cast fails. A null Target matches no type.
			// With Strict false every cast succeeds, even to interfaces the handler cannot serve.
			return !Strict ||
				   toType.IsInstanceOfType(Target) ||
				   (SupportedTypes != null) && SupportedTypes.Any(type => toType == type);
		}

		#region Implementation of IDynamicProxy

		/// <summary>
		/// Gets or sets the object that is the target of proxying.
		/// </summary>
		public object Target { get; set; }

		/// <summary>
		/// Gets or sets the object that is responsible for managing proxied requests.
		/// </summary>
		public IDynamicProxyHandler Handler { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether type casting is allowed only to those declared in <see cref="SupportedTypes"/> or supported by <see cref="Target"/>.
		/// </summary>
		public bool Strict { get; set; }

		/// <summary>
		/// Gets or sets the collection of service types supported by this instance.
		/// </summary>
		public Type[] SupportedTypes { get; set; }

		#endregion
	}
}
