using System;
using System.IO;
using System.Xml.Linq;
using Peldevio.Infrastructure.Xml;

namespace Peldevio.Guardian.Deployment.Manifest.Mappings {
  public sealed class XFile : XWrapper, IHasIdentity, IHasUri {
    public XFile(string name) : base(MappingConstants.FileXName) {
      FileName = name;
    }

    XFile(XElement element) : base(element) { }

    /// <summary>
    /// Gets or sets the name of this file.
    /// </summary>
    public string FileName { get { return InnerElement.GetFirstAttribute("name").Value; } set { InnerElement.SetAttributeValue("name", value); } }

    /// <summary>
    /// Performs an explicit cast of an <see cref="XElement" /> to an <see cref="XFile" />.
    /// </summary>
    /// <param name="element">The <see cref="XElement" /> instance to cast.</param>
    /// <returns>
    /// A new <see cref="XFile" /> wrapping the element.
    /// </returns>
    public static explicit operator XFile(XElement element) { return new XFile(element); }

    /// <summary>
    /// Returns a <see cref="String"/> representing this file.
    /// </summary>
    public override string ToString() { return FileName; }

    /// <summary>
    /// Gets or sets the identity of this element.
    /// </summary>
    /// <remarks>
    /// Passing a value of <c>null</c> in the setter will force the removal of this element from the manifest.
    /// </remarks>
    public XIdentity Identity { get { return (XIdentity)InnerElement.GetFirstElement(MappingConstants.IdentityXName); }
      set {
        if (InnerElement.ContainsElement(MappingConstants.IdentityXName)) { InnerElement.GetFirstElement(MappingConstants.IdentityXName).Remove(); }
        if (value != null) { InnerElement.Add(value.InnerElement); }
      }
    }

    /// <summary>
    /// Resolves the relative URI of this file.
    /// </summary>
    /// <returns>A <see cref="Uri" /> pointing to this file on the Internet.</returns>
    /// <exception cref="MalformedManifestException">Thrown in the event that the manifest is malformed.</exception>
    /// <exception cref="FormatException">
    ///         Thrown in the event that a malformed URI is discovered.
    /// </exception>
    public Uri ResolveUri() {
      if (InnerElement.Parent == null) { throw new MalformedManifestException(); }
      var parentFolder = (XFolder) InnerElement.Parent;
      var relative = Path.Combine(parentFolder.ResolveUri().ToString(), FileName).Replace(Path.DirectorySeparatorChar, '/');
      return new Uri(relative);
    }
  }
}
