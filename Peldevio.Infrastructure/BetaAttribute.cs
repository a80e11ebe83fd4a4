namespace Peldevio.Infrastructure
{
    /// <summary>
    /// Indicates that a type or member is unfinished but stable.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class |
                           System.AttributeTargets.Method |
                           System.AttributeTargets.Interface)]
    public sealed class BetaAttribute : System.Attribute
    {
    }
}
