using Peldevio.Guardian.Deployment.Validation;

namespace Peldevio.Guardian.Deployment
{
    public static class ValidationStrategies
    {
        /// <summary>
        /// This strategy examines all resources to ensure they are not only present but also
        /// free of corruption. Any files found to be missing or in error will be redownloaded.
        /// </summary>
        public static readonly ValidationStrategy Default = new DefaultValidationStrategy();
    }
}
