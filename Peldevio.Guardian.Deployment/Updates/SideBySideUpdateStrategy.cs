/*
 * Updates each manifest item by downloading it beside the current copy with a .update suffix and
 * then swapping it into place. Every step is recorded on the current update transaction so a
 * failure can roll it back. Lazy assemblies are left alone. An existing assembly is skipped when
 * its file version already meets the manifest's or its hash matches; plain files are skipped only
 * when the hash matches.
 */
using System;
using System.Diagnostics;
using System.IO;
using Peldevio.Guardian.Deployment.Internal;
using Peldevio.Guardian.Deployment.Manifest.Mappings;

namespace Peldevio.Guardian.Deployment.Updates
{
    internal sealed class SideBySideUpdateStrategy : TemplateUpdateStrategy
    {
        #region Protected Methods

        protected override void UpdateAssembly(XAssembly assembly, string assemblyPath, string folderPath, ServerCommunicator communicator)
        {
            var updatePath = assemblyPath + ".update";

            // Lazy assemblies are skipped whether or not they exist on disk, before any version or
            // hash check.
            if (assembly.IsLazy)
            {
                Logger.Trace(assemblyPath + " is lazy, ignoring.");
                return;
            }

            if (File.Exists(assemblyPath) && assembly.Version != null)
            {
                Logger.Trace("Checking version of " + assemblyPath);
                var versionString = FileVersionInfo.GetVersionInfo(assemblyPath).FileVersion;
                Version version;
                if (Version.TryParse(versionString, out version) && version >= assembly.Version)
                {
                    Logger.Trace(assemblyPath + " is already up-to-date.");
                    return;
                }

                if (ValidateHash(assembly, assemblyPath))
                    return;
            }

            var uri = assembly.ResolveUri();
            Logger.Debug("Downloading " + uri + " to " + updatePath);
            // Downloads to the sibling path first, so the old copy stays in place until the
            // download completes. On rollback the transaction deletes the download.
            Transacted.Download(communicator, uri, updatePath);

            // An existing file is swapped out through a temporary name that is kept until commit.
            // A new file is simply renamed into place.
            if (File.Exists(assemblyPath))
            {
                Logger.Debug("Replacing " + assemblyPath + " with " + updatePath);
                Transacted.Replace(assemblyPath, updatePath);
            }
            else
            {
                Logger.Debug("Renaming " + updatePath + " to " + assemblyPath);
                Transacted.Rename(updatePath, assemblyPath);
            }
        }

        protected override void UpdateFile(XFile file, string filePath, string folderPath, ServerCommunicator communicator)
        {
            var updatePath = filePath + ".update";
            // Plain files have no version check and no lazy flag. An item without an identity
            // never matches its hash, so it is downloaded every time.
            if (File.Exists(filePath) && ValidateHash(file, filePath))
            {
                return;
            }

            var uri = file.ResolveUri();
            Logger.Debug("Downloading " + uri + " to " + updatePath);
            Transacted.Download(communicator, uri, updatePath);

            if (File.Exists(filePath))
            {
                Logger.Debug("Replacing " + filePath + " with " + updatePath);
                Transacted.Replace(filePath, updatePath);
            }
            else
            {
                Logger.Debug("Renaming " + updatePath + " to " + filePath);
                Transacted.Rename(updatePath, filePath);
            }
        }

        #endregion
    }
}
