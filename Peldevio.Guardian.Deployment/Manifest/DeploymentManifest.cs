using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Peldevio.Guardian.Deployment.Manifest.Mappings;
using Peldevio.Infrastructure;
using Peldevio.Infrastructure.Mathematics.Hashing;

namespace Peldevio.Guardian.Deployment.Manifest {
  public sealed class DeploymentManifest {
    const string SchemaResourceName = "Peldevio.Guardian.Deployment.Manifest.DeploymentManifest.xsd";
    static readonly Lazy<XmlSchemaSet> __manifestSchemaSet = new Lazy<XmlSchemaSet>(() => {
      var schemaSet = new XmlSchemaSet();
      var currentAssembly = Assembly.GetExecutingAssembly();
      using (var manifestStream = currentAssembly.GetManifestResourceStream(SchemaResourceName)) {
        if (manifestStream == null) { throw new InvalidOperationException("Failed to resolve the schema resource at {0}.".F(SchemaResourceName)); }
        using (var textReader = new StreamReader(manifestStream))
        using (var xmlReader = XmlReader.Create(textReader)) {
          schemaSet.Add(null, xmlReader);
        }
      }
  
      return schemaSet;
    });

    readonly XDocument _innerDocument;

    /// <summary>
    /// Gets the schema set for the deployment manifest.
    /// </summary>
    static XmlSchemaSet ManifestSchemaSet { get { return __manifestSchemaSet.Value; } }
    /// <summary>
    /// Gets the recommended <see cref="XmlWriterSettings"/> to be used when writing the deployment manifest.
    /// </summary>
    public static XmlWriterSettings RecommendedWriterSettings { get { return new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Replace, ConformanceLevel = ConformanceLevel.Document, NamespaceHandling = NamespaceHandling.Default }; } }

    /// <summary>
    /// Creates a <see cref="DeploymentManifest" /> from a directory, and assigns a URI for the manifest as provided.
    /// </summary>
    /// <param name="sourcePath">The source directory from which to generate the manifest.</param>
    /// <param name="recursive">
    /// Indicates whether or not the operation should be performed recursively throughout the source path tree, this is preferred as it maintains our directory
    /// structure within the manifest.
    /// </param>
    /// <param name="hashCalculator">The <see cref="IHashCalculator" /> used to generate the hashes for filesystem entries within the manifest.</param>
    /// <remarks>Specifying a hash calculator will decelerate the performance of the <see cref="FromDirectory" /> function.</remarks>
    public static DeploymentManifest FromDirectory(string sourcePath, bool recursive = false, IHashCalculator hashCalculator = null) {
      var deployment = new XDeployment {
        DeploymentUri = new Uri("http://updates.example/update/"),
        Version = new Version(1, 0, 0)
      };

      XDeployment.Builder.ProcessDirectory(sourcePath, sourcePath, deployment, recursive, hashCalculator);
      var manifest = new XDocument(new XDeclaration("1.0", "utf-8", "true"), deployment.InnerElement);
      manifest.Validate(ManifestSchemaSet, (s, e) => { if (e.Severity == XmlSeverityType.Error) {  throw new DeploymentException("The deployment manifest contains errors.", e.Exception); } });
      return new DeploymentManifest(manifest);
    }

    /// <summary>
    /// Loads a deployment manifest from the specified file path.
    /// </summary>
    /// <param name="filePath">The path of the file containing the deployment manifest.</param>
    /// <exception cref="DeploymentException">Thrown in the event that the manifest file does not exist or did not pass the relevant schema validation.</exception>
    public static DeploymentManifest FromFile(string filePath) {
      if (!File.Exists(filePath)) { throw new DeploymentException("The deployment manifest file does not exist."); }
      return FromString(File.ReadAllText(filePath));
    }

    /// <summary>
    /// Loads a deployment manifest from the specified <see cref="String" />.
    /// </summary>
    /// <param name="manifestXml">The XML containing the deployment manifest.</param>
    /// <exception cref="DeploymentException">Thrown in the event that the manifest provided did not pass the relevant schema validation.</exception>
    public static DeploymentManifest FromString(string manifestXml) {
      XDocument innerDocument;
      var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
      using (var stringReader = new StringReader(manifestXml))
      using (var xmlReader = XmlReader.Create(stringReader, readerSettings)) {
        innerDocument = XDocument.Load(xmlReader);
      }
      innerDocument.Validate(ManifestSchemaSet, (s, e) => { if (e.Severity == XmlSeverityType.Error) {  throw new DeploymentException("The deployment manifest contains errors.", e.Exception); } }); // throw exceptions in schema validation failure.
      return new DeploymentManifest(innerDocument);
    }

    private DeploymentManifest(XDocument innerDocument) { _innerDocument = innerDocument; }

    /// <summary>
    /// Gets the <see cref="XDeployment" /> mapping for this manifest.
    /// </summary>
    public XDeployment Deployment { get { return (XDeployment)_innerDocument.Root; } }

    /// <summary>
    /// Writes this manifest to the specified <see cref="XmlWriter" />.
    /// </summary>
    public void WriteTo(XmlWriter writer) { _innerDocument.WriteTo(writer); }

    /// <summary>
    /// Performs an explicit cast of a <see cref="DeploymentManifest" /> to an <see cref="XDocument" />.
    /// </summary>
    /// <param name="manifest">The <see cref="DeploymentManifest" /> instance to cast.</param>
    /// <returns>
    /// The underlying <see cref="XDocument" /> of the manifest.
    /// </returns>
    public static explicit operator XDocument(DeploymentManifest manifest) { return manifest._innerDocument; }
  }
}
