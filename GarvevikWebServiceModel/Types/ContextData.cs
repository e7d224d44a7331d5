using System;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// A device's context as it answers a context request: General always, and Info, Settings
    /// and Statistics when their marks moved past the ones asked with (or all after a reboot).
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class ContextData
    {
        [ProtoMember(1)]
        public GeneralData General { get; set; }

        [ProtoMember(2)]
        public DeviceInfoData Info { get; set; }

        [ProtoMember(3)]
        public DeviceSettingsData Settings { get; set; }

        [ProtoMember(4)]
        public DeviceStatistics[] Statistics { get; set; }
    }

    /// <summary>
    /// The device's marks and clock. BootMark grows at each boot; the other marks grow, within a
    /// boot, when their part of the context changes.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class GeneralData
    {
        [ProtoMember(1)]
        public long BootMark { get; set; }

        [ProtoMember(2)]
        public long GeneralMark { get; set; }

        [ProtoMember(3)]
        public long InfoMark { get; set; }

        [ProtoMember(4)]
        public long SettingsMark { get; set; }

        [ProtoMember(5)]
        public long StatisticsMark { get; set; }

        [ProtoMember(6)]
        public long UserAccountMark { get; set; }

        [ProtoMember(7)]
        public SystemTime Time { get; set; }

        public object DeepClone()
        {
            return Serializer.DeepClone(this);
        }
    }

    /// <summary>
    /// A device date and time. Device-side twin of ValtaNix.Core.SystemTime.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class SystemTime
    {
        public SystemTime()
        {
        }

        public SystemTime(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        [ProtoMember(1)]
        public DateTime DateTime { get; set; }
    }
}
