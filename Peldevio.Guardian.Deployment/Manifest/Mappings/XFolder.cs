using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Peldevio.Infrastructure.Xml;

namespace Peldevio.Guardian.Deployment.Manifest.Mappings {
  public sealed class XFolder : XWrapper, IHasUri {
    public XFolder(string relativePath) : base(MappingConstants.FolderXName) {
      RelativePath = relativePath;
    }

    XFolder(XElement element) : base(element) { }

    /// <summary>
    /// Gets or sets the relative path of this folder.
    /// </summary>
    public string RelativePath { get { return InnerElement.GetFirstAttribute("relativePath").Value; } set { InnerElement.SetAttributeValue("relativePath", value); } }

    /// <summary>
    /// Gets collection of assemblies mapped for this folder.
    /// </summary>
    public ICollection<XAssembly> Assemblies { get { return InnerElement.AsCollection(MappingConstants.AssemblyXName, (XElement e) => (XAssembly)e); } }

    /// <summary>
    /// Gets the collection of files mapped for this folder.
    /// </summary>
    public ICollection<XFile> Files { get { return InnerElement.AsCollection(MappingConstants.FileXName, (XElement e) => (XFile)e); } }

    /// <summary>
    /// Performs an explicit cast of an <see cref="XElement" /> to an <see cref="XFolder" />.
    /// </summary>
    /// <param name="element">The <see cref="XElement" /> instance to cast.</param>
    /// <returns>
    /// A new <see cref="XFolder" /> wrapping the element.
    /// </returns>
    public static explicit operator XFolder(XElement element) { return new XFolder(element); }

    /// <summary>
    /// Returns a <see cref="String"/> representing containing the relative path of this element.
    /// </summary>
    public override string ToString() { return RelativePath; }

    /// <summary>
    /// Resolves the relative URI of this folder.
    /// </summary>
    /// <returns>A <see cref="Uri" /> pointing to this folder on the Internet.</returns>
    /// <exception cref="MalformedManifestException">Thrown in the event that the manifest is malformed.</exception>
    /// <exception cref="FormatException">
    ///         Thrown in the event that a malformed URI is discovered.
    /// </exception>
    public Uri ResolveUri() {
      if (InnerElement.Document == null) { throw new MalformedManifestException(); }

      // Obtain our deployment root and join it with our relative path from root.
      var deployment = (XDeployment)InnerElement.Document.Root;
      var baseUri = deployment.DeploymentUri;
      var relativePath = RelativePath.Trim('\\').Replace('\\', '/');
      return new Uri(baseUri + relativePath);
    }
  }
}
