using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Common.Logging;
using Peldevio.Infrastructure;
using Peldevio.Infrastructure.Mathematics.Hashing;
using Peldevio.Infrastructure.Xml;

namespace Peldevio.Guardian.Deployment.Manifest.Mappings {
  public sealed class XDeployment : XWrapper {
    public XDeployment() : base(MappingConstants.DeploymentXName) { }

    XDeployment(XElement element) : base(element) { }

    /// <summary>
    /// Gets or sets the <see cref="Version" /> of this deployment.
    /// </summary>
    public Version Version { get { return Version.Parse(InnerElement.GetFirstAttribute("version").Value); } set { InnerElement.SetAttributeValue("version", value.ToString()); } }

    /// <summary>
    /// Gets or sets the public URI for this deployment point.
    /// </summary>
    public Uri DeploymentUri { get { return new Uri(InnerElement.GetFirstAttribute("deploymentUri").Value, UriKind.Absolute); } set { InnerElement.SetAttributeValue("deploymentUri", value.ToString()); } }
    
    public ICollection<XFolder> Folders {
      get {
        // Lazy assignment
        if (!InnerElement.ContainsElement(MappingConstants.FoldersXName)) { InnerElement.Add(new XElement(MappingConstants.FoldersXName)); }
        return InnerElement.Element(MappingConstants.FoldersXName).AsCollection(MappingConstants.FolderXName, (XElement e) => (XFolder)e);
      }
    }

    /// <summary>
    /// Performs an explicit cast of an <see cref="XElement" /> to an <see cref="XDeployment" />.
    /// </summary>
    /// <param name="element">The <see cref="XElement" /> instance to cast.</param>
    /// <returns>
    /// A new <see cref="XDeployment" /> wrapping the element.
    /// </returns>
    public static explicit operator XDeployment(XElement element) { return new XDeployment(element); }
    
    /// <summary>
    /// Builds deployment mappings from the file-system.
    /// </summary>
    internal static class Builder {
      static readonly ILog __logger = LogManager.GetLogger(typeof(Builder));

      /// <summary>
      /// Processes a directory, optionally recursively, mapping assemblies and files to references in a deployment.
      /// </summary>
      /// <param name="rootPath">The physical path to the exploded root directory.</param>
      /// <param name="directoryPath">The physical path of the exploded sub-directory.</param>
      /// <param name="deployment">The deployment instance to which to append the mappings.</param>
      /// <param name="recursive">Indicates whether to process recursively or not.</param>
      /// <param name="hashCalculator">An optional hash calculator to process hashes for the files/assemblies.</param>
      public static void ProcessDirectory(string rootPath, string directoryPath, XDeployment deployment, bool recursive = false, IHashCalculator hashCalculator = null) {
        __logger.Trace("Processing directory {0}".F(directoryPath));

        // Manifests separate folders with backslashes, whatever the system that made them.
        var relativePathFromRoot = directoryPath.Substring(rootPath.Length).Replace(Path.DirectorySeparatorChar, '\\');
        if (string.IsNullOrWhiteSpace(relativePathFromRoot)) { relativePathFromRoot = @"\"; }

        var assemblyCount = 0;
        var fileCount = 0;

        var folder = new XFolder(relativePathFromRoot);
        var files = Directory.EnumerateFiles(directoryPath).ToList();
        Parallel.ForEach(files.Where(IsAssembly), assemblyPath => { // Process assemblies
          XIdentity identity = null;
          if (hashCalculator != null) {
            var bytes = File.ReadAllBytes(assemblyPath);
            identity = new XIdentity(hashCalculator.CalculateHash(bytes), hashCalculator.HashType);
          }

          var assemblyName = Path.GetFileName(assemblyPath);
          var assemblyVersion = GetAssemblyVersion(assemblyPath);

          lock (folder) {
            folder.Assemblies.Add(new XAssembly(assemblyName) {
              Identity = identity,
              Version = assemblyVersion
            });
          }

          __logger.Trace("Processed assembly {0} v{1}{2}".F(assemblyPath, assemblyVersion, identity != null ? " ({0}, {1})".F(identity.Hash, identity.HashType) : string.Empty));
          Interlocked.Increment(ref assemblyCount);
        });

        __logger.Trace("{0} assemblies processed.".F(assemblyCount));

        Parallel.ForEach(files.Where(f => !IsAssembly(f)).Where(f => !f.Contains(".deployment.manifest")), filePath => { // Process files
          XIdentity identity = null;
          if (hashCalculator != null) {
            var bytes = File.ReadAllBytes(filePath);
            identity = new XIdentity(hashCalculator.CalculateHash(bytes), hashCalculator.HashType);
          }
    
          var fileName = Path.GetFileName(filePath);
          lock (folder) {
            folder.Files.Add(new XFile(fileName) { Identity = identity });
          }
          __logger.Trace("Processed file {0}".F(filePath + (identity != null ? " ({0}, {1})".F(identity.Hash, identity.HashType) : string.Empty)));
          Interlocked.Increment(ref fileCount);
        });

        __logger.Trace("{0} files processed.".F(fileCount));

        __logger.Trace("{0} total processed.".F(assemblyCount + fileCount));
        deployment.Folders.Add(folder);
        if (recursive) { foreach (var subDir in Directory.EnumerateDirectories(directoryPath)) { ProcessDirectory(rootPath, subDir, deployment, true, hashCalculator); } }
      }

      /// <summary>
      /// Predicate providing a means of determining whether a file is considered a .NET assembly.
      /// </summary>
      /// <param name="file">The file to check.</param>
      static bool IsAssembly(string file) {
        try {
          // This method does not actually perform a load of the file contents, see .NETFramework/v3.5/clr/src/BCL/System/Reflection/AssemblyName.cs#L359
          AssemblyName.GetAssemblyName(file);
          return true;
        }
        catch (BadImageFormatException) { return false; }
      }

      static Version GetAssemblyVersion(string file) {
        return AssemblyName.GetAssemblyName(file).Version;
      }
    }
  }
}
