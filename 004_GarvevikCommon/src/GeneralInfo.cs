using System;


namespace Garvevik.Common
{
    /// <summary>
    /// What a device says about itself: firmware and kind.
    /// </summary>
    [Serializable]
    public class GeneralInfo
    {
        public string FirmwareRevision { get; set; }

        public DeviceType DeviceType { get; set; }
    }
}
