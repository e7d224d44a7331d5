using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

namespace ValtaNix.Core
{
    /// <summary>
    /// Controls the known devices: the service implements it, and the clients reach it through
    /// DeviceControllerFactory. Every call names its device by the device object it got from
    /// DeviceList.
    /// </summary>
    public interface IDeviceController
    {
        // Raised when a device is added to or removed from the list of known devices
        event EventHandler<DeviceListChangedEventArgs> DeviceListChanged;

        // Raised when a known device has changed
        event EventHandler<DeviceChangedEventArgs> DeviceChanged;

        // Raised when a device could not be contacted at the address asked for
        event EventHandler<IPAddressEventArgs> DeviceContactFailed;

        ICollection<Device> DeviceList { get; }

        ReadOnlyCollection<VideoParameters> FixedVideoParametersCollection { get; }

        void TryContactDevice(IPAddress address);

        Result RemoveDevice(Device device);

        ResultCollection Apply(Decoder decoder, DecoderSettingsData settings, string userName, char[] password);

        ResultCollection Apply(Encoder encoder, EncoderSettingsData settings, string userName, char[] password);

        ResultCollection Apply(Encoder encoder, EncoderSettingsData settings, DeviceSettingsExtraData extraData, string userName, char[] password);

        Result Reboot(Device device, string userName, char[] password);

        Result SetCurrentDateTimeToDevice(Device device, string userName, char[] password);

        Result SetUserDefinedDateTime(Device device, SystemTime time, string userName, char[] password);

        ResultCollection UploadFailsafeFile(Decoder decoder, string filePath, string userName, char[] password);

        ResultCollection DeleteFailsafeFile(Decoder decoder, string fileName, string userName, char[] password);

        ResultCollection DeleteAllFailsafeFiles(Decoder decoder, string userName, char[] password);

        Result GetUserRoleOnDevice(Device device, string userName, char[] password, out UserRole role);

        Result ChangeDevicePassword(Device device, string userName, char[] currentPassword, char[] newPassword);
    }
}
