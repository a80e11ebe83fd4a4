using System;

namespace Peldevio.Guardian.Deployment.Manifest {
  /// <summary>
  /// Exception relating to a manifest error.
  /// </summary>
  public sealed class MalformedManifestException : DeploymentException {
    /// <summary>
    /// Initializes a new instance of the <see cref="MalformedManifestException"/> class.
    /// </summary>
    public MalformedManifestException() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MalformedManifestException"/> class with a specified error message.
    /// </summary>
    /// <param name="message">The error message.</param>
    public MalformedManifestException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MalformedManifestException"/> class with a specified error message
    /// and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message.</param>
    /// <param name="innerException">The inner exception.</param>
    public MalformedManifestException(string message, Exception innerException) : base(message, innerException) { }
  }
}
