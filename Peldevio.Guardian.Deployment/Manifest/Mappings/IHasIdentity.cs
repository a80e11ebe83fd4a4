/*
 * Exposes an item's identity, whose hash type and hash the strategies check.
 */
namespace Peldevio.Guardian.Deployment.Manifest.Mappings
{
    public interface IHasIdentity : IHasUri
    {
        XIdentity Identity { get; }
    }
}
