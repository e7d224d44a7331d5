/*
 * Provides the shared base for networked devices. It holds a serial-number identity, firmware,
 * accessibility and address fields filled by internal setters, and a lockable parameter set.
 * Static state set up once in the static constructor is shared by every device: the stats log
 * path, the two logging switches, the log lock and the video mode list. Apply, Reboot, and the
 * subclasses' Start and Stop go through the DeviceMonitor given at construction. Parameter setters
 * route each update into the matching slot of AllDeviceParameters under a per-device lock, and do
 * nothing until a subclass has assigned that set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using Garvevik.Common;
using Garvevik.Common.Parsing;
using Garvevik.Decoder.Common;
using Garvevik.Encoder.Common;
using log4net;

namespace ValtaNix.Core
{
    /// <summary>
    /// Base for networked Garvevik devices; identity and equality rest solely on the serial number,
    /// so two instances with the same serial compare equal and hash alike.
    /// </summary>
    abstract class GarvevikDevice : IGarvevikDevice
    {
        /// <summary>
        /// The path is fixed once in the static constructor, under the machine-wide common
        /// application data folder.
        /// </summary>
        protected static readonly string StatsLogFilePath;

        /// <summary>
        /// The logger for this class.
        /// </summary>
        static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static bool LogStatsEnabled { get; set; }
        public static bool LogStatsErrorsEnabled { get; set; }

        /// <summary>
        /// Shared by all instances; it stays null if FixedVideoModeList.Load returns null.
        /// </summary>
        static VideoModeParameters[] videoModes;

        AllDeviceParameters deviceParameters;
        /// <summary>
        /// Per-device lock guarding every read-modify-write of deviceParameters.
        /// </summary>
        readonly object syncDeviceParameters = new object();
        readonly DeviceMonitor monitor;

        string serial;
        string firmwareRev;
        DeviceAccessibility accessibility;

        /// <summary>
        /// Reports IPAddress.None until SetIPAddress is called.
        /// </summary>
        IPAddress address = IPAddress.None;
        
        
        /// <summary>
        /// Runs once before first use of the type, so both logging switches start off and the log
        /// lock exists before any device can log.
        /// </summary>
        static GarvevikDevice()
        {
            StatsLogFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Matrox Graphics", "ValtaNix", "ValtaNix.Stats.log");

            LogStatsEnabled = false;
            LogStatsErrorsEnabled = false;

            StatsLogSyncLock = new object();

            FixedVideoModeList fixedVideoModeList = FixedVideoModeList.Load();
            if (fixedVideoModeList != null)
            {
                videoModes = fixedVideoModeList.VideoModes;
            }
        }

        /// <summary>
        /// The parameter set is left null here; subclasses must assign AllDeviceParameters, or
        /// every Set*Parameters method returns without effect.
        /// </summary>
        public GarvevikDevice(string serialNumber, DeviceMonitor monitor)
        {
            this.monitor = monitor;
            this.serial = serialNumber;
        }

        protected static object StatsLogSyncLock { get; private set; }

        #region IGarvevikDevice Members

        public string SerialNumber
        {
            get { return this.serial; }
        }

        public string FirmwareRevision
        {
            get { return this.firmwareRev; }
        }

        public DeviceAccessibility Accessibility
        {
            get { return this.accessibility; }
        }

        public IPAddress IPAddress
        {
            get { return this.address; }
        }

        public VideoModeParameters[] VideoModes
        {
            // Every device returns the same shared array, or null if the list failed to load.
            get { return videoModes; }
        }

        public AllDeviceParameters AllDeviceParameters
        {
            get { return this.deviceParameters; }
            set { this.deviceParameters = value; }
        }

        protected object SyncDeviceParameters
        {
            get { return this.syncDeviceParameters; }
        }

        protected DeviceMonitor Monitor
        {
            get { return this.monitor; }
        }

        public static bool operator ==(GarvevikDevice device1, GarvevikDevice device2)
        {
            // Casting to object keeps the null check from recursing into this operator.
            if ((object)device1 == null || (object)device2 == null)
            {
                return Object.Equals(device1, device2);
            }
            return device1.Equals(device2);
        }

        public static bool operator !=(GarvevikDevice device1, GarvevikDevice device2)
        {
            if (device1 == null || device2 == null)
            {
                return !Object.Equals(device1, device2);
            }
            return !device1.Equals(device2);
        }

        public bool Equals(IGarvevikDevice other)
        {
            // Any IGarvevikDevice with the same serial is equal, including an instance of a
            // different concrete type.
            if (other == null) return false;
            // Comparing by serial through the interface keeps equality symmetric with
            // GarvevikDecoder.Equals.
            return this.SerialNumber == other.SerialNumber;
        }

        public bool Equals(GarvevikDevice other)
        {
            return Equals((IGarvevikDevice)other);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            IGarvevikDevice deviceInterface = obj as IGarvevikDevice;
            if ((Object)deviceInterface == null)
                return false;
            else
                return Equals(deviceInterface);
        }

        public override int GetHashCode()
        {
            // Uses the serial field, the same value Equals compares.
            return this.serial.GetHashCode();
        }
        
        public virtual Result Apply(AllDeviceParameters deviceParameters)
        {
            // Virtual so subclasses can intercept; by default the monitor applies the parameters
            // to this device.
            return Monitor.Apply(this, deviceParameters);
        }

        public virtual Result Reboot()
        {
            return Monitor.Reboot(this);
        }

        #endregion

        /// <summary>
        /// These setters assign plain fields without taking SyncDeviceParameters.
        /// </summary>
        internal void SetAccessibility(DeviceAccessibility access)
        {
            this.accessibility = access;
        }

        internal void SetFirmwareRevision(string revision)
        {
            this.firmwareRev = revision;
        }

        internal void SetIPAddress(IPAddress address)
        {
            this.address = address;
        }

        internal void SetDisplayParameters(DisplayParameters displayParameters)
        {
            lock (SyncDeviceParameters)
            {
                if (this.deviceParameters == null)
                {
                    return;
                }

                // HDMI and VGA parameters go to their own slots; NotSet is ignored silently, while
                // any other port is logged as an error.
                if (displayParameters.Port == GarvevikTypes.VideoOutPort.HDMI)
                {
                    this.deviceParameters.HdmiDisplayParameters = displayParameters;
                }
                else if (displayParameters.Port == GarvevikTypes.VideoOutPort.VGA)
                {
                    this.deviceParameters.VgaDisplayParameters = displayParameters;
                }
                else if (displayParameters.Port != GarvevikTypes.VideoOutPort.NotSet)
                {
                    Log.Error("Unknown display output port: " + displayParameters.Port);
                }
            }
        }

        internal void SetAudioPlaybackParameters(AudioPlaybackParameters audioPlaybackParameters)
        {
            lock (SyncDeviceParameters)
            {
                if (this.deviceParameters == null)
                {
                    return;
                }

                // Unlike display routing, every port other than HDMI and Analog is logged as an
                // error.
                if (audioPlaybackParameters.Port == GarvevikTypes.AudioOutPort.HDMI)
                {
                    this.deviceParameters.HdmiAudioPlaybackParameters = audioPlaybackParameters;
                }
                else if (audioPlaybackParameters.Port == GarvevikTypes.AudioOutPort.Analog)
                {
                    this.deviceParameters.AnalogAudioPlaybackParameters = audioPlaybackParameters;
                }
                else
                {
                    Log.Error("Unknown audio output port: " + audioPlaybackParameters.Port);
                }
            }
        }

        internal void SetNetworkInterfacesParameters(Dictionary<string, NetworkInfoData> networkInterfacesParameters)
        {
            lock (SyncDeviceParameters)
            {
                if (this.deviceParameters == null)
                {
                    return;
                }

                // Replaces the whole dictionary reference rather than merging entries.
                this.deviceParameters.NetworkInterfacesParameters = networkInterfacesParameters;
            }
        }

        internal void SetFriendlyName(FriendlyNameParameter friendlyName)
        {
            lock (SyncDeviceParameters)
            {
                if (this.deviceParameters == null)
                {
                    return;
                }
                this.deviceParameters.FriendlyNameParameter = friendlyName;
            }
        }
    }
}
