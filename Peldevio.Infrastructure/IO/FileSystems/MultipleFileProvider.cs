/*
 * Supplies the files directly in a folder that match a search pattern and a predicate; by default
 * that is every file matching "*.*". Each Get asks the folder again and filters lazily, so the
 * results reflect the folder at the time of enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldevio.Infrastructure.Patterns.Creational;

namespace Peldevio.Infrastructure.IO.FileSystems
{
    public sealed class MultipleFileProvider : IFileProvider
    {
        private readonly IFolder _root;
        private readonly string _pattern;
        private readonly Func<IFile, bool> _predicate;

        public MultipleFileProvider(IFolder root, string pattern = "*.*") : this(root, pattern, _ => true) { }

        public MultipleFileProvider(IFolder root, string pattern, Func<IFile, bool> predicate)
        {
            _root = root;
            _pattern = pattern;
            _predicate = predicate;
        }

        public IEnumerable<IFile> Get()
        {
            return _root.GetFolderContents(_pattern).Where(_predicate);
        }
    }
}
