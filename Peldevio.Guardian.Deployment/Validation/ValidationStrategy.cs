/*
 * Base class for validation strategies. The internal constructor limits subclasses to this
 * assembly. Each subclass gets a logger named after its concrete type and implements Validate to
 * check a manifest against the local files, using the communicator.
 */
using Peldevio.Guardian.Deployment.Internal;
using Peldevio.Guardian.Deployment.Manifest;
using Common.Logging;
using Peldevio.Guardian.Deployment.Manifest.Mappings;

namespace Peldevio.Guardian.Deployment.Validation
{
    public abstract class ValidationStrategy
    {
        #region Private Fields

        private readonly ILog _logger;

        #endregion

        internal ValidationStrategy()
        {
            _logger = LogManager.GetLogger(GetType());
        }

        #region Public Properties

        public ILog Logger
        {
            get { return _logger; }
        }

        #endregion

        #region Private Methods

        internal abstract void Validate(DeploymentManifest manifest, ServerCommunicator communicator);

        #endregion
    }
}
