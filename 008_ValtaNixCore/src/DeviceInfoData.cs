/*
 * Base for the information a device reports: serial number, firmware revision, HDMI output EDID
 * bytes and a network status per port name. Subclasses implement DeepClone by creating their own
 * instance and passing it to the protected DeepClone, which fills these base members, as
 * DecoderInfoData does.
 */
using System;
using System.Collections.Generic;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Read-only information a device reports about itself.
    /// </summary>
    [Serializable]
    public abstract class DeviceInfoData : IDeepCloneable
    {
        protected DeviceInfoData()
        {
            NetworkStatusByPort = new Dictionary<string, NetworkStatus>();
        }

        public string SerialNumber { get; set; }
        public string FirmwareRevision { get; set; }
        public byte[] HdmiOutEdid { get; set; }
        public Dictionary<string, NetworkStatus> NetworkStatusByPort { get; set; }

        public abstract object DeepClone();

        /// <summary>
        /// Copies this info's members into obj; the EDID and the port statuses are copied too.
        /// </summary>
        protected DeviceInfoData DeepClone(DeviceInfoData obj)
        {
            obj.SerialNumber = this.SerialNumber;
            obj.FirmwareRevision = this.FirmwareRevision;
            // Array.Clone gives a separate byte array, so editing the copy's EDID leaves the
            // source unchanged.
            obj.HdmiOutEdid = this.HdmiOutEdid != null ? (byte[])this.HdmiOutEdid.Clone() : null;
            // Cleared first because obj's constructor already made a dictionary; a null source
            // thus yields null, not an empty dictionary.
            obj.NetworkStatusByPort = null;
            if (this.NetworkStatusByPort != null)
            {
                obj.NetworkStatusByPort = new Dictionary<string, NetworkStatus>();
                foreach (var pair in this.NetworkStatusByPort)
                {
                    // Each status is cloned on its own, and null values stay null.
                    obj.NetworkStatusByPort.Add(pair.Key, pair.Value != null ? pair.Value.DeepClone() as NetworkStatus : null);
                }
            }

            return obj;
        }
    }
}
