/*
 * Turns calls on an ICentralAspect interface into form posts to the central backend. The proxy
 * from GetAspect hands every invocation to Call, which names the action from RemoteAction, encodes
 * arguments through each type's TypeEncoder, adds the device code when required, posts, and
 * converts the answer text into the return type. Each call uses its own WebClient; the only shared
 * state is the address and device code fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using Peldevio.Guardian.Backend.Aspects;
using Peldevio.Guardian.Backend.Encoding;
using Peldevio.Guardian.Backend.Encoding.Mime;
using Peldevio.Guardian.Backend.Metadata;
using Peldevio.Infrastructure.Utilities.Proxy;

namespace Peldevio.Guardian.Backend
{
    /// <summary>
    /// Calls the remote actions of the central server: each call of an <see cref="ICentralAspect"/>
    /// method is posted as a form to the action's name under the backend address, with the device
    /// code where the action requires it, and the answer is decoded into the method's return type.
    /// </summary>
    public sealed class CentralClient
    {
        public const string DeviceCodeParameter = "deviceCode";

        private readonly Uri _backendAddress;
        private readonly Guid? _deviceCode;

        public CentralClient(Uri backendAddress, Guid? deviceCode)
        {
            _backendAddress = backendAddress;
            _deviceCode = deviceCode;
        }

        public T GetAspect<T>() where T : ICentralAspect
        {
            return DynamicProxyFactory.CreateProxy<T>(null, new AnonymousDynamicProxyHandler((proxy, method, arguments) => Call((MethodInfo) method, arguments)));
        }

        private object Call(MethodInfo method, object[] arguments)
        {
            var action = method.GetCustomAttribute<RemoteActionAttribute>();
            // A method without RemoteAction fails here before anything is sent.
            if (action == null) throw new NotSupportedException("The method " + method.Name + " is not a remote action.");

            // Form fields are named after the parameters and paired with the arguments by
            // position; invariant culture keeps a number such as 1.5 written the same on every
            // machine.
            var parameters = method.GetParameters()
                                   .Select((parameter, i) => new KeyValuePair<string, string>(parameter.Name, Convert.ToString(Encode(parameter.ParameterType, arguments[i]), CultureInfo.InvariantCulture)))
                                   .ToList();
            // A missing device code is sent as an empty value, since a null Guid? prints as an
            // empty string.
            if (method.IsDefined(typeof(RequiresDeviceCodeAttribute), false))
                parameters.Add(new KeyValuePair<string, string>(DeviceCodeParameter, _deviceCode.ToString()));

            string answer;
            // Setting Proxy to null makes the request ignore any system proxy setting.
            using (var webClient = new WebClient { Proxy = null })
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                answer = webClient.UploadString(new Uri(_backendAddress, action.ActionName), HttpMultipartProtocol.GetPostParameters(parameters));
            }

            var encoder = GetEncoder(method.ReturnType);
            return encoder != null ? encoder.Decode(answer) : Convert.ChangeType(answer, method.ReturnType, CultureInfo.InvariantCulture);
        }

        private static object Encode(Type type, object value)
        {
            var encoder = GetEncoder(type);
            return encoder != null ? encoder.Encode(value) : value;
        }

        private static ITypeEncoder GetEncoder(Type type)
        {
            var attribute = type.GetCustomAttribute<TypeEncoderAttribute>(false);
            return attribute != null ? (ITypeEncoder) Activator.CreateInstance(attribute.EncoderType) : null;
        }
    }
}
