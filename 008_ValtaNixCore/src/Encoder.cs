using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// An encoder; its info and settings are the device's, seen as encoder data.
    /// </summary>
    [Serializable]
    public class Encoder : Device
    {
        public EncoderInfoData EncoderInfo
        {
            get { return DeviceInfo as EncoderInfoData; }
            set { DeviceInfo = value; }
        }

        public EncoderSettingsData EncoderSettings
        {
            get { return DeviceSettings as EncoderSettingsData; }
            set { DeviceSettings = value; }
        }

        public override object DeepClone()
        {
            return this.DeepClone(new Encoder());
        }
    }
}
