namespace Peldevio.Infrastructure.IO.Networking.Connections
{
    public abstract partial class ConnectionSelector
    {
        /// <summary>
        /// Marks a connection or listener that a <see cref="ConnectionSelector"/> can watch.
        /// </summary>
        public interface ISelectable
        {
        }
    }
}
