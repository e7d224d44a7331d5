using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Tells that a device was added to or removed from the list of known devices.
    /// </summary>
    [Serializable]
    public class DeviceListChangedEventArgs : EventArgs
    {
        public DeviceListChangedEventArgs(Device device, DeviceStatistics[] statistics, DeviceListChange change)
        {
            Device = device;
            Statistics = statistics;
            Change = change;
        }

        public Device Device { get; private set; }
        public DeviceStatistics[] Statistics { get; private set; }
        public DeviceListChange Change { get; private set; }
    }
}
