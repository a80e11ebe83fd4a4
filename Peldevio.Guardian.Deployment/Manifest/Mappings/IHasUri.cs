/*
 * Gives a manifest item's download location, which is passed to the communicator as a relative
 * URI.
 */
using System;

namespace Peldevio.Guardian.Deployment.Manifest.Mappings
{
    public interface IHasUri
    {
        Uri ResolveUri();
    }
}
