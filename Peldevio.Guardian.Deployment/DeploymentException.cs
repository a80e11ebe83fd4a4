using System;

namespace Peldevio.Guardian.Deployment {
  /// <summary>
  /// Exception thrown in the event that a deployment error has occurred.
  /// </summary>
  [Serializable]
  public class DeploymentException : Exception {
    /// <summary>
    /// Initializes a new instance of the <see cref="DeploymentException"/> class.
    /// </summary>
    public DeploymentException() : base("An error occurred whilst interacting with the deployment system.") { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DeploymentException"/> class with a specified error message.
    /// </summary>
    /// <param name="message">The error message.</param>
    public DeploymentException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DeploymentException"/> class with a specified error message
    /// and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message.</param>
    /// <param name="innerException">The inner exception.</param>
    public DeploymentException(string message, Exception innerException) : base(message, innerException) { }
  }
}
