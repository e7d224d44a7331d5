using Microsoft.Win32;

namespace Matrox.Utilities
{
    /// <summary>
    /// Reads the configuration of Windows services.
    /// </summary>
    public static class WindowsServiceInfo
    {
        private const int DisabledStartType = 4;

        /// <summary>
        /// Tells whether the service's start type is Disabled. An unknown service is not disabled.
        /// </summary>
        /// <param name="serviceName">The service's key name, e.g. SSDPSRV.</param>
        public static bool IsDisabled(string serviceName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName))
            {
                object start = (key == null) ? null : key.GetValue("Start");
                return (start is int) && ((int)start == DisabledStartType);
            }
        }
    }
}
