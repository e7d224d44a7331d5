/*
 * Extends the basic device record with general, info and settings data taken from a connection
 * context. It also adds a MAC address and a per-instance lock object, which readers such as
 * KnownDevice hold while copying fields. Equality and hashing stay on the base
 * serial-number-and-type rule.
 */
using System;
using System.Net;
using Garvevik.Types;


namespace ValtaNix.Service
{
    [Serializable]
    public class CompleteDeviceInfo : BasicDeviceInfo
    {
        private readonly object syncLock = new object();

        public CompleteDeviceInfo()
        {
            General = null;
            Info = null;
            Settings = null;
        }

        public CompleteDeviceInfo(string serialNumber, IPAddress address, DeviceType type,
                                  DeviceDiscoveryState state, DeviceLocation location, ContextData context) :
                                      base(serialNumber, address, type, state, location)
        {
            // A null context leaves General, Info and Settings null, the same state the
            // parameterless constructor gives.
            if (context != null)
            {
                General = context.General;
                Info = context.Info;
                Settings = context.Settings;
            }
        }

        public CompleteDeviceInfo(BasicDeviceInfo basicInfo, ContextData context) :
            base(basicInfo)
        {
            if (context != null)
            {
                General = context.General;
                Info = context.Info;
                Settings = context.Settings;
            }
        }

        public CompleteDeviceInfo(CompleteDeviceInfo other) :
            base(other.SerialNumber, other.Address, other.DeviceType,
                 other.DiscoveryState, other.Location)
        {
            // General alone decides whether anything is cloned, so a source with General set but
            // Info or Settings null throws here. The copy also gets its own new lock object, not
            // the source's.
            if (other.General == null)
            {
                General = null;
                Info = null;
                Settings = null;
            }
            else
            {
                General = other.General.DeepClone() as GeneralData;
                Info = other.Info.DeepClone() as DeviceInfoData;
                Settings = other.Settings.DeepClone() as DeviceSettingsData;
            }
            // MacAddress is copied only by this constructor; the context-based constructors leave
            // it null.
            MacAddress = other.MacAddress;
        }

        public object SyncLock
        {
            get
            {
                return syncLock;
            }
        }

        public DeviceInfoData Info { get; set; }
        public DeviceSettingsData Settings { get; set; }
        public GeneralData General { get; set; }
        public string MacAddress { get; set; }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
