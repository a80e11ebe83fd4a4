using System;
using System.Xml.Linq;
using Peldevio.Infrastructure.Mathematics.Hashing;
using Peldevio.Infrastructure.Xml;

namespace Peldevio.Guardian.Deployment.Manifest.Mappings {
  public sealed class XIdentity : XWrapper {
    public XIdentity(string hash, HashType hashType)
      : base(MappingConstants.IdentityXName) {
      InnerElement.SetAttributeValue("hash", hash);
      InnerElement.SetAttributeValue("hashType", hashType.ToString().ToLower());
    }

    XIdentity(XElement element) : base(element) { }

    /// <summary>
    /// Gets the hash value of this identity.
    /// </summary>
    public string Hash { get { return InnerElement.GetFirstAttribute("hash").Value; } }
    /// <summary>
    /// Gets the type of hash employed by this identity.
    /// </summary>
    public HashType HashType { get { return (HashType) Enum.Parse(typeof (HashType), InnerElement.GetFirstAttribute("hashType").Value, true); } }


    /// <summary>
    /// Performs an explicit cast of an <see cref="XElement" /> to an <see cref="XIdentity" />.
    /// </summary>
    /// <param name="element">The <see cref="XElement" /> instance to cast.</param>
    /// <returns>
    /// A new <see cref="XIdentity" /> wrapping the element, or <c>null</c> if the element is <c>null</c>.
    /// </returns>
    public static explicit operator XIdentity(XElement element) { return element == null ? null : new XIdentity(element); }

    /// <summary>
    /// Returns a <see cref="String"/> containing the hash of this identity.
    /// </summary>
    public override string ToString() { return Hash; }
  }
}
