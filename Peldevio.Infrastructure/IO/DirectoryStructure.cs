/*
 * Finds directories whose immediate entries resemble a sample set of names. A structure holds a
 * lazily enumerated list of entry names. FromDirectory reads those names from a folder, and
 * FromContents takes them as given. MatchStructure walks every folder under a root, depth first
 * with children before parents, and builds a structure for each. It keeps the root paths of
 * folders whose names cover at least the tolerance fraction of the sample's names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Peldevio.Infrastructure.IO
{
    public sealed class DirectoryStructure
    {
        /// <summary>
        /// Only FromDirectory sets this. Structures built from raw contents leave it null, so
        /// RootPath throws for them.
        /// </summary>
        private readonly string _rootPath;
        private readonly IEnumerable<string> _contents;

        /// <summary>
        /// Yields a structure for each folder below and including path, children first. A reparse
        /// point is skipped together with its whole subtree, and a folder that raises
        /// UnauthorizedAccessException is dropped. The try block only assigns the sequence because
        /// C# allows no yield return inside a try that has a catch.
        /// </summary>
        private static IEnumerable<DirectoryStructure> EnumerateRecursive(string path, string directoryPattern)
        {
            IEnumerable<string> directories;

            try
            {
                if ((File.GetAttributes(path) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                {
                    yield break;
                }

                directories = Directory.EnumerateDirectories(path, directoryPattern, SearchOption.TopDirectoryOnly);
            }
            catch (UnauthorizedAccessException)
            {
                yield break;
            }

            foreach (var structure in directories.SelectMany(directory => EnumerateRecursive(directory, directoryPattern)))
            {
                yield return structure;
            }

            yield return FromDirectory(path);
        }

        public static IEnumerable<string> MatchStructure(DirectoryStructure match, string rootPath, string directoryPattern, float tolerance)
        {
            return EnumerateRecursive(rootPath, directoryPattern)
                .Where(structure => IsRelativeMatch(structure, match, tolerance))
                .Select(structure => structure.RootPath);
        }

        /// <summary>
        /// The score is the number of shared names divided by the sample's name count. Names are
        /// compared without case, and each shared name counts once. For a sample of 4 names of
        /// which the folder has 3, the score is 3/4 = 0.75, which passes a tolerance of 0.75. An
        /// empty sample gives 0/0, which is NaN and fails every tolerance.
        /// </summary>
        public static bool IsRelativeMatch(DirectoryStructure actual, DirectoryStructure match, float tolerance)
        {
            var actualList = actual._contents.ToList();
            var matchList = match._contents.ToList();
            var intersection = actualList.Intersect(matchList, StringComparer.OrdinalIgnoreCase).ToList();

            return (intersection.Count / (float) matchList.Count) >= tolerance;
        }

        public static bool IsAbsoluteMatch(DirectoryStructure actual, DirectoryStructure match)
        {
            return IsRelativeMatch(actual, match, 1.0f);
        }

        private DirectoryStructure(IEnumerable<string> contents)
        {
            _contents = contents;
        }

        public static DirectoryStructure FromDirectory(string rootPath)
        {
            var directoryInfo = new DirectoryInfo(rootPath);
            return new DirectoryStructure(rootPath, directoryInfo.EnumerateFileSystemInfos("*", SearchOption.TopDirectoryOnly).Select(info => info.Name));
        }

        public static DirectoryStructure FromContents(params string[] contents)
        {
            return new DirectoryStructure(contents);
        }

        public static DirectoryStructure FromContents(IEnumerable<string> contents)
        {
            return new DirectoryStructure(contents);
        }

        private DirectoryStructure(string rootPath, IEnumerable<string> contents)
        {
            _rootPath = rootPath;
            _contents = contents;
        }

        internal string RootPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_rootPath))
                {
                    throw new InvalidOperationException("The root path of the directory structure is not valid.");
                }

                return _rootPath;
            }
        }
    }
}
