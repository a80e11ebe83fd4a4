namespace Peldevio.Infrastructure.Patterns.Synchronization
{
    /// <summary>
    /// Represents a synchronization session using generic sources and destinations for the changes.
    /// </summary>
    public sealed class Session
    {
    }
}
