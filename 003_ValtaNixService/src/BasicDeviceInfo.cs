/*
 * Holds a device's identity and discovery status. Identity is the serial number plus the device
 * type, so copies and event payloads compare equal even when address, state or location differ. A
 * small event-args type wraps one instance for notifications.
 */
using System;
using System.Net;
using Garvevik.Types;

namespace ValtaNix.Service
{
    [Serializable]
    public class BasicDeviceInfo
    {
        public BasicDeviceInfo()
        {
            // Defaults mark the device as unknown and lost. SerialNumber starts as an empty
            // string, not null, because Equals and GetHashCode call methods on it.
            Address = null;
            DeviceType = DeviceType.Unknown;
            DiscoveryState = DeviceDiscoveryState.Lost;
            SerialNumber = string.Empty;
            Location = DeviceLocation.Unknown;
        }

        public BasicDeviceInfo(string serialNumber, IPAddress address, DeviceType type,
                               DeviceDiscoveryState state, DeviceLocation location)
        {
            SerialNumber = serialNumber;
            Address = address;
            DiscoveryState = state;
            Location = location;
            DeviceType = type;
        }

        public BasicDeviceInfo(BasicDeviceInfo other)
        {
            SerialNumber = other.SerialNumber;
            Address = other.Address;
            DiscoveryState = other.DiscoveryState;
            Location = other.Location;
            DeviceType = other.DeviceType;
        }

        public string SerialNumber { get; set; }
        public DeviceDiscoveryState DiscoveryState { get; set; }
        public IPAddress Address { get; set; }
        public DeviceType DeviceType { get; set; }
        public DeviceLocation Location { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as BasicDeviceInfo;
            // Address, DiscoveryState and Location are ignored, so the same unit seen at a new
            // address still matches. A null SerialNumber on the compared object throws instead of
            // returning false.
            return other != null && (other.SerialNumber.Equals(SerialNumber)
                                     && other.DeviceType.Equals(DeviceType)
                );
        }

        public override int GetHashCode()
        {
            return SerialNumber.GetHashCode() ^ DeviceType.GetHashCode();
        }
    }

    internal class BasicDeviceInfoEventArgs : EventArgs
    {
        public BasicDeviceInfoEventArgs(BasicDeviceInfo info)
        {
            Info = info;
        }

        public BasicDeviceInfo Info { get; private set; }
    }
}
