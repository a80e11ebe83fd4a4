/*
 * Supplies one shared SubSonic repository, built on first use, and extension methods that wrap its
 * add and delete calls in a lock on the repository instance, so writes through them on one
 * instance run one at a time.
 */
using System;
using SubSonic.Repository;
using System.Collections.Generic;



namespace Peldevio.Guardian.Data
{
    public static class Db
    {
        /// <summary>
        /// The default Lazy mode builds the repository only once, even under concurrent first
        /// reads, and RunMigrations takes effect at that first access.
        /// </summary>
        private static readonly Lazy<SimpleRepository> __repository =
            new Lazy<SimpleRepository>(() => new SimpleRepository(StorageConnectionStringName, SimpleRepositoryOptions.RunMigrations));

        private const string StorageConnectionStringName = "Storage";
        public static SimpleRepository Storage { get { return __repository.Value; } }

        public static void InterlockedAdd<T>(this SimpleRepository repository, T item) where T : class, new()
        {
            // The lock is held for the whole call, so a slow write blocks every other Interlocked
            // call on this instance.
            lock (repository) repository.Add(item);
        }
        
        public static void InterlockedAddMany<T>(this SimpleRepository repository, IEnumerable<T> items) where T : class, new()
        {
            lock (repository) repository.AddMany(items);
        }

        public static void InterlockedDelete<T>(this SimpleRepository repository, object key) where T : class, new()
        {
            lock (repository) repository.Delete<T>(key);
        }
        
        public static void InterlockedDeleteMany<T>(this SimpleRepository repository, IEnumerable<T> items) where T : class, new()
        {
            lock (repository) repository.DeleteMany(items);
        }
        
    }
}
