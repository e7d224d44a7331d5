/*
 * General contract for a networked device, giving identity, firmware, reachability, address, video
 * modes and parameters, with Apply and Reboot returning a Result.
 */
using System;
using System.Net;
using Garvevik.Common;

namespace ValtaNix.Core
{
    /// <summary>
    /// Equatable interface representing a remote Garvevik Device.
    /// </summary>
    public interface IGarvevikDevice : IEquatable<IGarvevikDevice>
    {
        string SerialNumber { get; }

        string FirmwareRevision { get; }

        DeviceAccessibility Accessibility { get; }

        IPAddress IPAddress { get; }

        VideoModeParameters[] VideoModes { get; }

        AllDeviceParameters AllDeviceParameters { get; }

        Result Apply(AllDeviceParameters deviceParameters);

        Result Reboot();
    }
}
