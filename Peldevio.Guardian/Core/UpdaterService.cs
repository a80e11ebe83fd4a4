/*
 * Keeps the deployed application current: starting the service subscribes to the deployment's
 * update notice, and each notice applies the update at once. Stopping removes the same static
 * handler, so no later notice triggers an update.
 */
using System;
using System.ServiceProcess;
using Peldevio.Guardian.Deployment;

namespace Peldevio.Guardian.Core
{
    /// <summary>
    /// Applies each newer version that the deployment server of this deployed copy offers.
    /// </summary>
    public sealed class UpdaterService : ServiceBase
    {
        public const string Name = "PeldevioGuardianUpdater";

        public UpdaterService()
        {
            ServiceName = Name;
        }

        protected override void OnStart(string[] args)
        {
            ApplicationDeployment.Current.UpdateAvailable += OnUpdateAvailable;
        }

        protected override void OnStop()
        {
            ApplicationDeployment.Current.UpdateAvailable -= OnUpdateAvailable;
        }

        private static void OnUpdateAvailable(Version version)
        {
            // The offered version is not checked; whatever the deployment offers is applied.
            ApplicationDeployment.Current.Update();
        }
    }
}
