/*
 * Describes a remembered device in a form suited to XML storage, with the address kept as text.
 * KnownDeviceArray builds such entries from discovered devices and loads or saves the whole set at
 * a fixed store path. As with the discovery records, identity is the serial number plus the device
 * type.
 */
using Garvevik.Types;
using Matrox.Utilities;
using SimpleXmlSerializer = ValtaNix.Core.SimpleXmlSerializer;
using System;
using System.Xml.Serialization;
using System.IO;

namespace ValtaNix.Service
{
    [Serializable]
    public class KnownDevice
    {
        #region Constructors

        public KnownDevice()
        {
            Address = null;
            DeviceType = DeviceType.Unknown;
            // SerialNumber starts empty rather than null because Equals and GetHashCode call
            // methods on it.
            SerialNumber = string.Empty;
            Location = DeviceLocation.Unknown;
            MacAddress = string.Empty;
            ForceRebootSupported = false;
        }

        public KnownDevice(string serialNumber, string address, DeviceType type,
                           DeviceLocation location, string macAddress, bool forceRebootSupported)
        {
            SerialNumber = serialNumber;
            Address = address;
            Location = location;
            DeviceType = type;
            MacAddress = macAddress;
            ForceRebootSupported = forceRebootSupported;
        }

        public KnownDevice(CompleteDeviceInfo device)
        {
            // Holding the device's lock gives a consistent snapshot of all fields against writers
            // that take the same lock. device.Address must be non-null, or ToString throws.
            lock (device.SyncLock)
            {
                SerialNumber = device.SerialNumber;
                Address = device.Address.ToString();
                Location = device.Location;
                DeviceType = device.DeviceType;
                MacAddress = device.MacAddress;
                // Firmwares with ForceRebootSupported set first require a connection
                // to be set properly. Default to "false" for when the device is not connected
                // or when the info packet coming from discovery does not specify the feature.
                ForceRebootSupported = device.Info != null && device.Info.ForceRebootSupported;
            }
        }

        #endregion

        #region -- [ properties ] --

        public string SerialNumber { get; set; }
        public string Address { get; set; }
        public DeviceType DeviceType { get; set; }
        public DeviceLocation Location { get; set; }
        /// <summary>
        /// These two properties are marked to be written as XML attributes of the device entry.
        /// </summary>
        [XmlAttribute] public string MacAddress { get; set; }
        [XmlAttribute] public bool ForceRebootSupported { get; set; }

        #endregion

        #region -- ovveridden Object methods --

        public override bool Equals(object obj)
        {
            var other = obj as KnownDevice;
            return other != null && (other.SerialNumber.Equals(SerialNumber)
                                     && other.DeviceType.Equals(DeviceType)
                );
        }

        public override int GetHashCode()
        {
            return SerialNumber.GetHashCode() ^ DeviceType.GetHashCode();
        }

        #endregion
    }

    [Serializable]
    public class KnownDeviceArray
    {
        /// <summary>
        /// this(null) leaves Devices null, so the body then sets an empty array.
        /// </summary>
        public KnownDeviceArray() :
            this(null)
        {
            Devices = new KnownDevice[0];
        }

        /// <summary>
        /// A null or empty input leaves Devices null; otherwise entry i is built from discovered
        /// device i, in order.
        /// </summary>
        public KnownDeviceArray(CompleteDeviceInfo[] devices)
        {
            // if there are no current discovered devices - skip
            if ((devices != null) && (devices.Length > 0))
            {
                // loop through the current discovered devices array, constructing new known device entries
                Devices = new KnownDevice[devices.Length];
                for (var i = 0; i < devices.Length; i++)
                {
                    Devices[i] = new KnownDevice(devices[i]);
                }
            }
        }

        public KnownDevice[] Devices { get; set; }

        public void Load()
        {
            // A missing file, or a load that does not produce a KnownDeviceArray, leaves the
            // current Devices untouched. A loaded store replaces the array wholesale, even with
            // null.
            if (File.Exists(FileLocations.DevicesStoreXmlFilePath))
            {
                var ka = SimpleXmlSerializer.Load(
                    FileLocations.DevicesStoreXmlFilePath, typeof(KnownDeviceArray)) as KnownDeviceArray;

                // if there is something known in the store
                if (ka != null)
                {
                    Devices = ka.Devices;
                }
            }
        }

        public void Save()
        {
            // Creates the data directories first, so the save does not fail on a missing folder.
            FileLocations.EnsureDataFilePathsExist();
            SimpleXmlSerializer.Save(this, FileLocations.DevicesStoreXmlFilePath);
        }
    }
}
