using System;

namespace Peldevio.Guardian.Deployment {
  /// <summary>
  /// Applies a deployment manifest naming convention.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)] public sealed class DeploymentManifestAttribute : Attribute {
    readonly string _manifestName;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeploymentManifestAttribute"/> class.
    /// </summary>
    /// <param name="manifestName">The name of the deployment manifest.</param>
    public DeploymentManifestAttribute(string manifestName) {
      this._manifestName = manifestName;
    }

    /// <summary>
    /// Gets the name of the deployment manifest.
    /// </summary>
    public string ManifestName { get { return _manifestName; } }
  }
}
