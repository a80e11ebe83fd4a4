using System.Collections.Generic;
using Peldevio.Infrastructure.Patterns.Creational;

namespace Peldevio.Infrastructure.IO.FileSystems
{
    /// <summary>
    /// Provides a set of files on request.
    /// </summary>
    public interface IFileProvider : IFactory<IEnumerable<IFile>>
    {
    }
}
