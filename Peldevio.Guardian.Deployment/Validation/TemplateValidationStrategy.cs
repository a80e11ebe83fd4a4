/*
 * Walks a manifest folder by folder, creating missing directories directly and handing each
 * assembly, then each file, to the subclass for checking. Paths are built with Path.Combine from
 * the current directory, the folder's relative path and the item's name. No transaction is
 * involved, so nothing done here is rolled back.
 */
using System.IO;
using Peldevio.Guardian.Deployment.Internal;
using Peldevio.Guardian.Deployment.Manifest;
using Peldevio.Guardian.Deployment.Manifest.Mappings;
using Peldevio.Infrastructure.Mathematics.Hashing;
using System;

namespace Peldevio.Guardian.Deployment.Validation
{
    internal abstract class TemplateValidationStrategy : ValidationStrategy
    {
        #region Protected Static Methods

        protected static string CalculateHash(HashType hashType, string localPath)
        {
            var hashCalculator = HashCalculators.Select(hashType);
            var bytes = File.ReadAllBytes(localPath);
            return hashCalculator.CalculateHash(bytes);
        }

        /// <summary>
        /// Returns false when the item has no identity. Otherwise the calculated hash must equal
        /// the manifest's text exactly, case included.
        /// </summary>
        protected bool ValidateHash(IHasIdentity item, string path)
        {
            return item.Identity != null && CalculateHash(item.Identity.HashType, path) == item.Identity.Hash;
        }

        #endregion

        #region Protected Methods

        protected abstract void ValidateAssembly(XAssembly assembly, string assemblyPath, string folderPath, ServerCommunicator communicator);
        protected abstract void ValidateFile(XFile file, string filePath, string folderPath, ServerCommunicator communicator);

        #endregion

        #region Protected Virtual Methods

        protected virtual void ValidateAssemblies(XFolder folder, string folderPath, ServerCommunicator communicator)
        {
            foreach (var assembly in folder.Assemblies)
            {
                var assemblyPath = Path.Combine(folderPath, assembly.AssemblyName);
                ValidateAssembly(assembly, assemblyPath, folderPath, communicator);
            }
        }

        protected virtual void ValidateFiles(XFolder folder, string folderPath, ServerCommunicator communicator)
        {
            foreach (var file in folder.Files)
            {
                var filePath = Path.Combine(folderPath, file.FileName);
                ValidateFile(file, filePath, folderPath, communicator);
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Sealed, so subclasses override only the per-item or per-collection steps. Each folder's
        /// assemblies are checked before its files.
        /// </summary>
        internal sealed override void Validate(DeploymentManifest manifest, ServerCommunicator communicator)
        {
            foreach (var folder in manifest.Deployment.Folders)
            {
                // Trimming turns .\lib into lib before it is combined with the current directory.
                // Remaining backslashes become the platform separator.
                var folderPath = Path.Combine(Environment.CurrentDirectory, folder.RelativePath.TrimStart('.', '\\').Replace('\\', Path.DirectorySeparatorChar));
                if (!Directory.Exists(folderPath))
                {
                    // Created outright, with no revert recorded.
                    Directory.CreateDirectory(folderPath);
                }

                ValidateAssemblies(folder, folderPath, communicator);
                ValidateFiles(folder, folderPath, communicator);
            }
        }

        #endregion
    }
}
