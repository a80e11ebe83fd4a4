/*
 * Walks a manifest folder by folder. It turns each relative folder path into a directory under the
 * current directory and creates that directory through the transaction when it is absent. It then
 * hands every assembly, then every file, to the subclass. Folder and item paths pass through
 * InsideDeployment, so an entry that resolves outside the working directory aborts the update with
 * MalformedManifestException.
 */
using System;
using System.IO;
using Peldevio.Guardian.Deployment.Internal;
using Peldevio.Guardian.Deployment.Manifest;
using Peldevio.Guardian.Deployment.Manifest.Mappings;
using Peldevio.Infrastructure.Mathematics.Hashing;

namespace Peldevio.Guardian.Deployment.Updates
{
    internal abstract class TemplateUpdateStrategy : UpdateStrategy
    {
        #region Protected Static Methods

        /// <summary>
        /// Reads the whole file into memory and hashes it with the calculator chosen for the hash
        /// type. A missing file throws.
        /// </summary>
        protected static string CalculateHash(HashType hashType, string localPath)
        {
            var hashCalculator = HashCalculators.Select(hashType);
            var bytes = File.ReadAllBytes(localPath);
            return hashCalculator.CalculateHash(bytes);
        }

        /// <summary>
        /// Returns false when the item has no identity, so such items never count as current by
        /// hash. The hash must match the manifest's text exactly, case included, because the
        /// strings are compared ordinally.
        /// </summary>
        protected bool ValidateHash(IHasIdentity item, string path)
        {
            return item.Identity != null && CalculateHash(item.Identity.HashType, path) == item.Identity.Hash;
        }

        protected static string InsideDeployment(string path)
        {
            // A path from a downloaded manifest must stay inside the deployment folder.
            var root = Path.GetFullPath(Environment.CurrentDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            // Appending the separator lets the root itself pass and blocks look-alike siblings.
            // With root C:\app\, C:\app becomes C:\app\ and passes, while C:\apple becomes
            // C:\apple\ and fails. C:\app\..\other\x.dll also fails once GetFullPath reduces it to
            // C:\other\x.dll.
            if (!(fullPath + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
                throw new MalformedManifestException("The path " + path + " lies outside the deployment folder.");
            return fullPath;
        }

        #endregion

        #region Protected Methods

        protected abstract void UpdateAssembly(XAssembly assembly, string assemblyPath, string folderPath, ServerCommunicator communicator);
        protected abstract void UpdateFile(XFile file, string filePath, string folderPath, ServerCommunicator communicator);

        #endregion

        #region Protected Virtual Methods

        protected virtual void UpdateAssemblies(XFolder folder, string folderPath, ServerCommunicator communicator)
        {
            foreach (var assembly in folder.Assemblies)
            {
                var assemblyPath = InsideDeployment(Path.Combine(folderPath, assembly.AssemblyName));
                UpdateAssembly(assembly, assemblyPath, folderPath, communicator);
            }
        }

        protected virtual void UpdateFiles(XFolder folder, string folderPath, ServerCommunicator communicator)
        {
            foreach (var file in folder.Files)
            {
                var filePath = InsideDeployment(Path.Combine(folderPath, file.FileName));
                UpdateFile(file, filePath, folderPath, communicator);
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Sealed, so subclasses can customise only the per-item and per-collection steps. Folders
        /// are handled in manifest order, with each folder's assemblies before its files.
        /// </summary>
        internal sealed override void Update(DeploymentManifest manifest, ServerCommunicator communicator)
        {
            foreach (var folder in manifest.Deployment.Folders)
            {
                // Leading dots and backslashes are trimmed and the remaining backslashes
                // converted. On Windows, .\bin\x becomes bin\x before being combined with the
                // current directory, and ..\x trims to x.
                var folderPath = InsideDeployment(Path.Combine(Environment.CurrentDirectory, folder.RelativePath.TrimStart('.', '\\').Replace('\\', Path.DirectorySeparatorChar)));
                if (!Directory.Exists(folderPath))
                {
                    Logger.Trace("Creating folder " + folderPath);
                    // The folder is created through Transacted so a rollback removes it. Its
                    // revert is pushed before those of any file inside it, so it runs after they
                    // are undone.
                    Transacted.CreateFolder(folderPath);
                }

                UpdateAssemblies(folder, folderPath, communicator);
                UpdateFiles(folder, folderPath, communicator);
            }
        }

        #endregion
    }
}
