/*
 * Each read of IsolatedStorage obtains the machine-scoped, domain-isolated store anew and wraps it
 * in a new DefaultIsolatedStorage.
 */
using System.IO.IsolatedStorage;

namespace Peldevio.Infrastructure.IO.FileSystems.Isolated
{
    internal sealed class DefaultIsolatedStorageProvider : IIsolatedStorageProvider
    {
        public IIsolatedStorage IsolatedStorage
        {
            get { return new DefaultIsolatedStorage(IsolatedStorageFile.GetMachineStoreForDomain()); }
        }
    }
}
