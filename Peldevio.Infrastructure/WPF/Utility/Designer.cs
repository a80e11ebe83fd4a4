/*
 * Reports whether the code is running inside a design-time host, based on
 * LicenseManager.UsageMode.
 */
using System.ComponentModel;

namespace Peldevio.Infrastructure.WPF.Utility
{
    public static class Designer
    {
        public static bool IsAttached
        {
            get { return (LicenseManager.UsageMode == LicenseUsageMode.Designtime); }
        }
    }
}
