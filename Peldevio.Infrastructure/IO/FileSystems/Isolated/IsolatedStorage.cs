/*
 * Static access point to isolated storage. The provider is shared by all threads, while each
 * thread asks it for its own storage on its first use of Current.
 */
using System;

namespace Peldevio.Infrastructure.IO.FileSystems.Isolated
{
    public static class IsolatedStorage
    {
        private static IIsolatedStorageProvider _provider = new DefaultIsolatedStorageProvider();
        /// <summary>
        /// ThreadStatic fields get no per-thread initializer, so the Storage getter creates the
        /// Lazy on each thread's first access.
        /// </summary>
        [ThreadStatic]
        private static Lazy<IIsolatedStorage> _storage;

        private static Lazy<IIsolatedStorage> Storage
        {
            get { return _storage ?? (_storage = new Lazy<IIsolatedStorage>(() => _provider.IsolatedStorage)); }
        }

        public static IIsolatedStorageProvider Provider
        {
            get { return _provider; }
            set
            {
                // Checks only the current thread's Lazy, without creating its value. Threads that
                // have already read Current keep the storage from the old provider.
                if (Storage.IsValueCreated)
                {
                    throw new InvalidOperationException("The isolated storage has already been accessed from the current thread, and the provider cannot be reset.");
                }

                _provider = value;
            }
        }

        public static IIsolatedStorage Current
        {
            get { return Storage.Value; }
        }
    }
}
