namespace Peldevio.Guardian.Backend.Aspects
{
    /// <summary>
    /// Marks an interface whose methods are remote actions of the central server; a
    /// <see cref="Peldevio.Guardian.Backend.CentralClient"/> makes it callable.
    /// </summary>
    public interface ICentralAspect
    {
    }
}
