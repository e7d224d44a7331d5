using System;


namespace Garvevik.Common
{
    /// <summary>
    /// What a device says about itself: firmware, serial number and kind.
    /// </summary>
    [Serializable]
    public class GeneralInfo
    {
        public string FirmwareRevision { get; set; }

        public string SerialNumber { get; set; }

        public DeviceType DeviceType { get; set; }
    }
}
