namespace Peldevio.Infrastructure
{
    /// <summary>
    /// Indicates that a type or member is experimental.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class |
                           System.AttributeTargets.Method |
                           System.AttributeTargets.Interface)]
    public sealed class AlphaAttribute : System.Attribute
    {
    }
}
