/*
 * Contract for a disposable monitor that holds the list of discovered Garvevik devices and reports
 * changes to them through events. Events cover run state, accessibility, each kind of parameter
 * set, statistics, firmware revision, friendly name, devices being added or removed, and progress
 * of the initial device list. Callers can also add a device by IP address, look one up by serial
 * number, remove a lost device and manage device passwords.
 */
using System;
using System.Net;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    public interface IDeviceMonitor : IDisposable
    {
        bool Initialized { get; }

        IGarvevikDevice[] Devices { get; }

        event EventHandler<EncoderStateChangedEventArgs> EncoderStateChanged;

        event EventHandler<DecoderStateChangedEventArgs> DecoderStateChanged;

        event EventHandler<DeviceAccessibilityChangedEventArgs> DeviceAccessibilityChanged;

        event EventHandler<IPAddressEventArgs> DeviceAddFailed;

        event EventHandler<AudioCaptureParametersChangedEventArgs> AudioCaptureParametersChanged;

        event EventHandler<AudioPlaybackParametersChangedEventArgs> AudioPlaybackParametersChanged;

        event EventHandler<DecodingParametersChangedEventArgs> DecodingParametersChanged;

        event EventHandler<DisplayParametersChangedEventArgs> DisplayParametersChanged;

        event EventHandler<EncodingParametersChangedEventArgs> EncodingParametersChanged;

        event EventHandler<VideoCaptureParametersChangedEventArgs> VideoCaptureParametersChanged; 

        event EventHandler<DeviceEventArgs> DeviceFirmwareRevisionRetrieved;

        event EventHandler<EncodingStatisticsChangedEventArgs> EncodingStatisticsChanged;

        event EventHandler<DecodingStatisticsChangedEventArgs> DecodingStatisticsChanged;

        event EventHandler<FriendlyNameEventArgs> DeviceFriendlyNameChanged;

        event EventHandler<DeviceEventArgs> DeviceAdded;

        event EventHandler<DeviceEventArgs> DeviceRemoved;

        event EventHandler<EventArgs> InitialDeviceListCompleted;

        event EventHandler<InitialDeviceListProgressEventArgs> InitialDeviceListProgressed;

        event EventHandler<VideoInputInfoChangedEventArgs> VideoInputInfoChanged;

        /// <summary>
        /// Asks the monitor to reach a device at a given address, and DeviceAddFailed carries the
        /// address when the add fails.
        /// </summary>
        void TryAddDevice(IPAddress deviceAddress);

        /// <summary>
        /// Looks up one device by its serial number among the monitored devices.
        /// </summary>
        IGarvevikDevice FindDeviceFromSerial(string serial);

        void RemoveLostDevice(IGarvevikDevice device);

        bool IsUserPasswordKnown();

        /// <summary>
        /// Both byte arrays are passed by ref, so an implementation can replace the caller's array
        /// references.
        /// </summary>
        PasswordChangeResult ChangePasswordOnAllAccessibleDevices(ref byte[] oldPassword, ref byte[] newPassword);

        PasswordChangeResult UpdatePasswordOnDevice(string serialNumber, ref byte[] oldPassword);
    }
}
