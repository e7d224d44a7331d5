using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Tells that parts of a known device changed; Changes flags which parts of Device are new.
    /// </summary>
    [Serializable]
    public class DeviceChangedEventArgs : EventArgs
    {
        public DeviceChangedEventArgs(Device device, DeviceStatistics[] statistics, DeviceChanges changes, FileUpload fileUpload, SystemTime deviceTime)
        {
            Device = device;
            Statistics = statistics;
            Changes = changes;
            FileUpload = fileUpload;
            DeviceTime = deviceTime;
        }

        public Device Device { get; private set; }
        public DeviceStatistics[] Statistics { get; private set; }
        public DeviceChanges Changes { get; private set; }
        public FileUpload FileUpload { get; private set; }
        public SystemTime DeviceTime { get; private set; }
    }
}
