using Peldevio.Guardian.Deployment.Updates;

namespace Peldevio.Guardian.Deployment
{
    public static class UpdateStrategies
    {
        /// <summary>
        /// Default. Each component is downloaded beside its old version and replaces it,
        /// falling back to the older version if the update fails.
        /// </summary>
        public static readonly UpdateStrategy SideBySide;

        static UpdateStrategies()
        {
            SideBySide = new SideBySideUpdateStrategy();

            Default = SideBySide;
        }

        #region Public Static Properties

        /// <summary>
        /// Update strategy to be applied where one has not been specified.
        /// </summary>
        public static readonly UpdateStrategy Default;

        #endregion
    }
}
