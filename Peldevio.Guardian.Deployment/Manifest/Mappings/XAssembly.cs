using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Peldevio.Infrastructure.Xml;

namespace Peldevio.Guardian.Deployment.Manifest.Mappings {
  public sealed class XAssembly : XWrapper, IHasIdentity, IHasUri {
    public XAssembly(string name) : base(MappingConstants.AssemblyXName) {
      AssemblyName = name;
      Version      = new Version(1, 0, 0);
      IsLazy       = false;
      Identity     = null;
    }

    XAssembly(XElement element) : base(element) { }

    /// <summary>
    /// Gets or sets the name of the assembly.
    /// </summary>
    public string AssemblyName { get { return InnerElement.GetFirstAttribute("name").Value; } set { InnerElement.SetAttributeValue("name", value); } }

    /// <summary>
    /// Gets or sets a <see cref="System.Version" /> representing the version of this assembly.
    /// </summary>
    public Version Version { get { return Version.Parse(InnerElement.GetFirstAttribute("version").Value); } set { InnerElement.SetAttributeValue("version", value.ToString(3)); } }

    /// <summary>
    /// Gets or sets a value indicating whether deployment of the assembly is to be lazy.
    /// </summary>
    /// <remarks>
    /// Lazy assemblies are not required to initiate the client, in this sense they do not provide UI or core offerings to the end-user. By marking an assembly
    /// as lazy, it instructs the deployment system that the client need not wait until the assembly is acquired.
    /// </remarks>
    public bool IsLazy { get { return Boolean.Parse(InnerElement.GetFirstAttribute("lazy").Value); } set { InnerElement.SetAttributeValue("lazy", value.ToString(CultureInfo.InvariantCulture).ToLower()); } }

    /// <summary>
    /// Performs an explicit cast of an <see cref="XElement" /> to an <see cref="XAssembly" />.
    /// </summary>
    /// <param name="element">The <see cref="XElement" /> instance to cast.</param>
    /// <returns>
    /// A new <see cref="XAssembly" /> wrapping the element.
    /// </returns>
    public static explicit operator XAssembly(XElement element) { return new XAssembly(element); }

    /// <summary>
    /// Returns a <see cref="String"/> representing this assembly.
    /// </summary>
    public override string ToString() { return AssemblyName; }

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
      var parentFolder = (XFolder)InnerElement.Parent;
      var relative = Path.Combine(parentFolder.ResolveUri().ToString(), AssemblyName).Replace(Path.DirectorySeparatorChar, '/');
      return new Uri(relative);
    }
  }
}
