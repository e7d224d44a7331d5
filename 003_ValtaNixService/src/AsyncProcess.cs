using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using CommCommon = Garvevik.Common;
using Matrox.Utilities;
using Garvevik.Decoder.Common;
using Garvevik.Encoder.Common;
using DecodingSettings = Garvevik.WebReferences.DecoderWebServiceReference.DecodingSettings;
using Matrox.AuditEntry;

namespace ValtaNix.Service
{
    /// <summary>
    /// Async request state
    /// </summary>
    public enum AsyncRequestState
    {
        /// <summary>
        /// NotSent
        /// </summary>
        NotSent = 0,
        /// <summary>
        /// ResponseNotReceived
        /// </summary>
        ResponseNotReceived = 1,
        /// <summary>
        /// ResponseReceived
        /// </summary>
        ResponseReceived = 2
    }

    /// <summary>
    /// Interface of the Device Supervisor
    /// </summary>
    public interface IDeviceSupervisor
    {
        /// <summary>
        /// event when the network is scanned.
        /// </summary>
        event EventHandler<DeviceDiscoveryStateEventArgs> DeviceDiscoveryChanged;

        /// <summary>
        /// Audit trail event handler
        /// </summary>
        event EventHandler<AuditEntriesEventArgs> AuditEntryReceived;

        /// <summary>
        /// The statistics entry received event handler
        /// </summary>
        event EventHandler<AuditEntriesEventArgs> StatEntryReceived;

        /// <summary>
        /// The devices discovered on the network.
        /// </summary>
        ICollection<BasicDeviceInfo> Devices
        {
            // The contract gives only a getter, so callers cannot replace the collection, though
            // ICollection itself still exposes Add, Remove and Clear. Whether those calls succeed
            // or reach the supervisor's own list is up to the implementation. Through this
            // interface, the way to drop a device is RemoveLostDevice, keyed by serial. The
            // contents can change when the network is scanned, which DeviceDiscoveryChanged
            // reports.
            get;
        }

        /// <summary>
        /// Ping the device
        /// </summary>
        /// <param name="deviceAddress">device address</param>
        void PingDevice(IPAddress deviceAddress);

        /// <summary>
        /// Remove a device that is no longer reachable.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        void RemoveLostDevice(string deviceSerial);

        /// <summary>
        /// Check whether the device supervisor info is present
        /// </summary>
        bool IsDeviceSupervisorInfoPresent();

        /// <summary>
        /// change the whole network administration password.
        /// </summary>
        /// <param name="currentPassword">current password</param>
        /// <param name="newPassword">new password</param>
        /// <returns>result of the password change</returns>
        PasswordChangeResult ChangePasswordOnAllAccessibleDevices(
            ref byte[] currentPassword, ref byte[] newPassword);

        /// <summary>
        /// Change the device password
        /// </summary>
        /// <param name="serialNumber">serial number</param>
        /// <param name="currentDevicePassword">current password</param>
        PasswordChangeResult UpdateDevicePassword(string serialNumber, ref byte[] currentDevicePassword);

        /// <summary>
        /// Get the device information.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="generalInfo">general information</param>
        Garvevik.Common.Result GetDeviceInfo(string deviceSerial, out Garvevik.Common.GeneralInfo generalInfo);

        /// <summary>
        /// the system device media folder.
        /// </summary>
        /// <param name="deviceSerial">device serial number</param>
        /// <param name="folderPath">media folder path</param>
        Garvevik.Common.Result GetMediaFilesFolderOnDevice(string deviceSerial, out string folderPath);

        /// <summary>
        /// Get the media files on the device.
        /// </summary>
        /// <param name="deviceSerial">serial number</param>
        /// <param name="fileNames">media file names</param>
        Garvevik.Common.Result GetMediaFilesOnDevice(string deviceSerial, out string[] fileNames);

        /// <summary>
        /// Delete the media files on the device
        /// </summary>
        /// <param name="deviceSerial">serial number</param>
        /// <param name="filesToDelete">files to delete</param>
        Garvevik.Common.Result DeleteMediaFilesOnDevice(string deviceSerial, string[] filesToDelete);

        /// <summary>
        /// Get the available space on the device media disk
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="availableSpace">available space</param>
        Garvevik.Common.Result GetAvailableSpaceOnDeviceMediaDisk(string deviceSerial, out long availableSpace);

        /// <summary>
        /// Get the total space of the device media disk
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="totalSpace">total space</param>
        Garvevik.Common.Result GetTotalSpaceOfDeviceMediaDisk(string deviceSerial, out long totalSpace);

        /// <summary>
        /// Copy the specified media file to the device.
        /// </summary>
        /// <param name="deviceSerial">device serial number</param>
        /// <param name="filePath">file path</param>
        Garvevik.Common.Result CopyMediaFileOnDevice(string deviceSerial, string filePath);
        /// <summary>
        /// Copy the specified media file to the device.
        /// </summary>
        /// <param name="deviceSerial">device serial number</param>
        /// <param name="filePath">file path</param>
        /// <param name="bandWithLimit">bandwidth</param>
        Garvevik.Common.Result CopyMediaFileOnDevice(string deviceSerial, string filePath, long bandWithLimit);

        #region Video Display

        /// <summary>
        /// Set the brightness of the specified video output port of a device
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="level">brightness level</param>
        Garvevik.Common.Result SetBrightness(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port, uint level);

        /// <summary>
        /// Set the contrast of the specified video output port of a device
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="level">contrast level</param>
        Garvevik.Common.Result SetContrast(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port, uint level);

        /// <summary>
        /// Set the hue of the specified video output port of a device
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="level">hue level</param>
        Garvevik.Common.Result SetHue(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port, int level);

        /// <summary>
        /// Sets the saturation level of the specified video output port of a device
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="level">saturation level</param>
        Garvevik.Common.Result SetSaturation(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port, uint level);

        /// <summary>
        /// Get the brightness, contrast, saturation and hue levels of the specified video port.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="brightnessLevel">brightness</param>
        /// <param name="contrastLevel">contrast</param>
        /// <param name="saturationLevel">saturation</param>
        /// <param name="hueLevel">hue</param>
        Garvevik.Common.Result GetProcAmps(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port,
            ref uint brightnessLevel, ref uint contrastLevel, ref uint saturationLevel, ref int hueLevel);

        #endregion

        #region Audio Playback

        /// <summary>
        /// Adjust the volume and / or mute on the specified audio out port.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="volume">volume</param>
        /// <param name="mute">mute</param>
        Garvevik.Common.Result AdjustAudioPlayback(string deviceSerial, Garvevik.Common.GarvevikTypes.AudioOutPort port,
            uint volume, bool mute);

        /// <summary>
        /// Sets the audio playback parameters
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="audioPlaybackParameters">The desired audio playback parameters</param>
        Garvevik.Common.Result SetAudioPlaybackParameters(string deviceSerial, CommCommon.AudioPlaybackParameters audioPlaybackParameters);

        /// <summary>
        /// Gets the audio playback parameters
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="audioPlaybackParameters">if the port is valid the audio playback parameters is returned</param>
        Garvevik.Common.Result GetAudioPlaybackParameters(string deviceSerial, Garvevik.Common.GarvevikTypes.AudioOutPort port,
            ref CommCommon.AudioPlaybackParameters audioPlaybackParameters);

        #endregion

        /// <summary>
        /// Enable or disable the video output.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="enable">enable</param>
        Garvevik.Common.Result EnableVideoOutput(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port, bool enable);

        /// <summary>
        /// Gets the state of the video output.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="enable">enable</param>
        Garvevik.Common.Result GetVideoOutputEnabledState(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port, ref bool enable);

        /// <summary>
        /// Gets the video output parameters.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="videoParam">The video parameters.</param>
        /// <param name="enabled">true if the video output is enabled</param>
        Garvevik.Common.Result GetVideoOuputParameters(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port,
            out Garvevik.Common.GarvevikTypes.VideoParameters videoParam, out bool enabled);

        /// <summary>
        /// Transmits all the display parameters to the specific device.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="displayParameters">display parameters</param>
        Garvevik.Common.Result SetDisplayParameters(string deviceSerial, CommCommon.DisplayParameters displayParameters);

        /// <summary>
        /// Gets the display parameters on the specified device.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="port">port</param>
        /// <param name="displayParameters">display parameters if the port is valid</param>
        Garvevik.Common.Result GetDisplayParameters(string deviceSerial, Garvevik.Common.GarvevikTypes.VideoOutPort port,
            ref CommCommon.DisplayParameters displayParameters);

        /// <summary>
        /// Get the network information
        /// </summary>
        /// <param name="deviceSerial">serial</param>
        /// <param name="networkInfoData">network information</param>
        Garvevik.Common.Result GetNetworkInfo(string deviceSerial,
            out Dictionary<string, CommCommon.NetworkInfoData> networkInfoData);

        /// <summary>
        /// Set the network information
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="networkInfoData">network information</param>
        /// <returns>Garvevik.Common.Result structure</returns>
        Garvevik.Common.Result SetNetworkInfo(string deviceSerial,
            Dictionary<string, CommCommon.NetworkInfoData> networkInfoData);

        /// <summary>
        /// Reboots the specified device
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        Garvevik.Common.Result Reboot(string deviceSerial);

        /// <summary>
        /// Sets the device friendly name.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="name">friendly name</param>
        Garvevik.Common.Result SetFriendlyName(string deviceSerial, string name);

        /// <summary>
        /// Gets the device friendly name.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="name">friendly name</param>
        Garvevik.Common.Result GetFriendlyName(string deviceSerial, out string name);

        #region Decoder

        /// <summary>
        /// Gets the decoding info on the specified decoder.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="info">decoding information</param>
        Garvevik.Common.Result GetDecodingInfo(string deviceSerial, out DecodingInfo info);

        /// <summary>
        /// Start the decoding streaming
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        Garvevik.Common.Result StartDecoding(string deviceSerial);

        /// <summary>
        /// Stop the decoding streaming
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        Garvevik.Common.Result StopDecoding(string deviceSerial);

        /// <summary>
        /// Gets the decoding settings
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="settings">decoding settings</param>
        Garvevik.Common.Result GetDecodingSettings(string deviceSerial, out DecodingSettings settings);

        /// <summary>
        /// Sets the decoding parameters
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="decodingParameters">decoding parameters</param>
        Garvevik.Common.Result SetDecodingParameters(string deviceSerial, DecodingParameters decodingParameters);

        /// <summary>
        /// Gets the decoding parameters
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="decodingParameters">decoding parameters</param>
        Garvevik.Common.Result GetDecodingParameters(string deviceSerial, out DecodingParameters decodingParameters);

        /// <summary>
        /// Gets the decoding information and the parameters
        /// </summary>
        /// <param name="deviceSerial">serial number of the device</param>
        /// <param name="allInformation">all infomration on the device</param>
        /// <param name="allParameters">all parameters on the device</param>
        Garvevik.Common.Result GetDecodingInfoAndParameters(string deviceSerial, out Garvevik.Decoder.Common.AllInfo allInformation, out Garvevik.Decoder.Common.AllParameters allParameters);

        /// <summary>
        /// Sets all the parameters that are stored in the device
        /// </summary>
        /// <param name="deviceSerial">serial number of the device</param>
        /// <param name="allParameters">all parameters (parameters + settings) to be set on the device</param>
        Garvevik.Common.Result SetDecodingAllParameters(string deviceSerial, Garvevik.Decoder.Common.AllParameters allParameters);
        #endregion

        #region Encoder

        /// <summary>
        /// Gets the encoding information on the specified encoder.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="info">encoding information</param>
        Garvevik.Common.Result GetEncodingInfo(string deviceSerial, out Garvevik.Encoder.Common.EncodingInfo info);

        /// <summary>
        /// Start the encoding streaming
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        Garvevik.Common.Result StartStreaming(string deviceSerial);

        /// <summary>
        /// Stop the encoding streaming
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        Garvevik.Common.Result StopStreaming(string deviceSerial);

        /// <summary>
        /// Gets the audio capture parameters
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="audioParameters">Audio parameters</param>
        Garvevik.Common.Result GetAudioCaptureParameters(string deviceSerial, ref AudioCaptureParameters audioParameters);

        /// <summary>
        /// Sets the audio capture param.
        /// </summary>
        /// <param name="deviceSerial">device serial</param>
        /// <param name="audioParameters">Audio param</param>
        Garvevik.Common.Result SetAudioCaptureParameters(string deviceSerial, AudioCaptureParameters audioParameters);
        /// <summary>
        /// Sets the encoding parameters
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="encodingParameters">encoding parameters</param>
        Garvevik.Common.Result SetEncodingParameters(string deviceSerial, EncodingParameters encodingParameters);

        /// <summary>
        /// Gets the encoding parameters
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="encodingParameters">encoding parameters</param>
        Garvevik.Common.Result GetEncodingParameters(string deviceSerial, out EncodingParameters encodingParameters);


        /// <summary>
        /// Sets the video Parameters
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="videoCaptureParameters">encoding parameters</param>
        Garvevik.Common.Result SetVideoCaptureParameters(string deviceSerial, VideoCaptureParameters videoCaptureParameters);

        /// <summary>
        /// Gets the video Parameters
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="videoCaptureParameters">Video Capture parameters</param>
        Garvevik.Common.Result GetVideoCaptureParameters(string deviceSerial, ref VideoCaptureParameters videoCaptureParameters);

        /// <summary>
        /// Sets the device in or out of Pass Through mode
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="enable">if true, will enable Pass Through Mode, otherwize False</param>
        Garvevik.Common.Result SetPassThroughMode(string deviceSerial, bool enable);

        /// <summary>
        /// Get whether the device is in or out of Pass Through mode
        /// </summary>
        /// <param name="deviceSerial">device</param>
        /// <param name="enable">true if the device is in Pass Through Mode, otherwise false</param>
        Garvevik.Common.Result GetPassThroughMode(string deviceSerial, out bool enable);

        /// <summary>
        /// Gets the connector capture informations
        /// </summary>
        /// <param name="encoderSerial">serial</param>
        /// <param name="videoSignalPresent">indicates whether a video signal is present</param>
        /// <param name="videoMode">video mode</param>
        /// <param name="audioSignalPresent">indicates whether a audio signal is present</param>
        /// <param name="audioParam">audio parameter</param>
        Garvevik.Common.Result GetCaptureInfo(string encoderSerial, out bool videoSignalPresent, out Garvevik.Common.GarvevikTypes.VideoMode videoMode,
            out bool audioSignalPresent, out CommCommon.GarvevikTypes.AudioCaptureParam audioParam);
        /// <summary>
        /// Gets the encoding information and the parameters
        /// </summary>
        /// <param name="deviceSerial">serial number of the device</param>
        /// <param name="allInformation">all infomration on the device</param>
        /// <param name="allParameters">all parameters on the device</param>
        Garvevik.Common.Result GetEncodingInfoAndParameters(string deviceSerial, out Garvevik.Encoder.Common.AllInfo allInformation, out Garvevik.Encoder.Common.AllParameters allParameters);

        /// <summary>
        /// Sets all the parameters that are stored in the device
        /// </summary>
        /// <param name="deviceSerial">serial number of the device</param>
        /// <param name="allParameters">all parameters (parameters + settings) to be set on the device</param>
        Garvevik.Common.Result SetEncodingAllParameters(string deviceSerial, Garvevik.Encoder.Common.AllParameters allParameters);
        #endregion
    }
}
