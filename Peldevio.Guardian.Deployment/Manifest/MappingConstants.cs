/*
 * Defines the namespace-qualified XML names that the manifest mapping types use to create and find
 * deployment, folders, folder, assembly, file and identity elements.
 */
using System.Xml.Linq;

namespace Peldevio.Guardian.Deployment.Manifest {
  /// <summary>
  /// Holds common constants relating to XML-postulated manifest mappings.
  /// </summary>
  internal static class MappingConstants {
    /// <summary>
    /// LINQ to XML compares full names, so manifest elements must carry this namespace to be found.
    /// </summary>
    public static readonly XNamespace ManifestNamespace = "urn:schemas-pritator-com:deploymentmanifest";
    public static readonly XName DeploymentXName = ManifestNamespace + "deployment",
      FolderXName = ManifestNamespace + "folder",
      FoldersXName = ManifestNamespace + "folders",
      AssemblyXName = ManifestNamespace + "assembly",
      FileXName = ManifestNamespace + "file",
      IdentityXName = ManifestNamespace + "identity";
  }
}
