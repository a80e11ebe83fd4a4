/*
 * Repairs an installation in place. Any assembly or file that is missing or fails its hash is
 * downloaded straight onto its final path, with no transaction and no side copy. Lazy assemblies
 * are never fetched here, even when missing.
 */
using System.IO;
using Peldevio.Guardian.Deployment.Internal;
using Peldevio.Guardian.Deployment.Manifest.Mappings;

namespace Peldevio.Guardian.Deployment.Validation
{
    internal sealed class DefaultValidationStrategy : TemplateValidationStrategy
    {
        #region Protected Methods

        protected override void ValidateAssembly(XAssembly assembly, string assemblyPath, string folderPath, ServerCommunicator communicator)
        {
            if (File.Exists(assemblyPath) && ValidateHash(assembly, assemblyPath))
            {
                return;
            }

            if (!assembly.IsLazy)
            {
                communicator.DownloadFile(assembly.ResolveUri(), assemblyPath);
            }
        }

        protected override void ValidateFile(XFile file, string filePath, string folderPath, ServerCommunicator communicator)
        {
            if (File.Exists(filePath) && ValidateHash(file, filePath))
            {
                return;
            }

            // An item without an identity fails the hash check and is downloaded on every
            // validation.
            communicator.DownloadFile(file.ResolveUri(), filePath);
        }

        #endregion
    }
}
