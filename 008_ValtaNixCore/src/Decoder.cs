using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// A decoder; its info and settings are the device's, seen as decoder data.
    /// </summary>
    [Serializable]
    public class Decoder : Device
    {
        public DecoderInfoData DecoderInfo
        {
            get { return DeviceInfo as DecoderInfoData; }
            set { DeviceInfo = value; }
        }

        public DecoderSettingsData DecoderSettings
        {
            get { return DeviceSettings as DecoderSettingsData; }
            set { DeviceSettings = value; }
        }

        public override object DeepClone()
        {
            return this.DeepClone(new Decoder());
        }
    }
}
