/*
 * Adapts one file handle to IFileProvider. Each Get returns a new one-item sequence holding the
 * same handle.
 */
using System.Collections.Generic;
using Peldevio.Infrastructure.Patterns.Creational;

namespace Peldevio.Infrastructure.IO.FileSystems
{
    public sealed class SingleFileProvider : IFileProvider
    {
        private readonly IFile _file;

        public SingleFileProvider(IFile file)
        {
            _file = file;
        }

        public IEnumerable<IFile> Get()
        {
            yield return _file;
        }
    }
}
