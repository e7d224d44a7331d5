/*
 * Event payload carrying one DeviceSettingsData, set in the constructor and read-only from
 * outside.
 */
using System;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    public class DeviceSettingsEventArgs : EventArgs
    {
        public DeviceSettingsEventArgs(DeviceSettingsData deviceSettings)
        {
            Settings = deviceSettings;
        }

        public DeviceSettingsData Settings { get; private set; }
    }
}
