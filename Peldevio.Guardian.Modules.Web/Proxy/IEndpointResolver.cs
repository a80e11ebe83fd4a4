/*
 * Contract for resolving a URI into a network endpoint.
 */
using System;
using System.Net;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    public interface IEndpointResolver
    {
        EndPoint ResolveUri(Uri uri);
    }
}
