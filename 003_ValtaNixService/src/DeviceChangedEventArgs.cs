using System;
using Garvevik.Types;

namespace ValtaNix.Service
{
    /// <summary>
    /// Event raised when a device is added or removed or when device's context change, besides console info.
    /// </summary>
    /// <remarks>
    /// This class is also used as a payload for remote events translation.
    /// Workflow is: Service:->executes->Event(DeviceChangedEventArgs)->translated->RemoteEvent(CompleteDeviceEventArgs)
    /// </remarks>
    [Serializable]
    public class DeviceChangedEventArgs : CompleteDeviceEventArgs
    {
        /// <summary>
        /// News of changed device
        /// </summary>
        /// <param name="serialNumber">Device's serial number</param>
        /// <param name="device">Console information about device, null when device is removed</param>
        /// <param name="changes"><see cref="DeviceChanges"/></param>
        /// <param name="beingAdded">Flag indicating if device is being added to list, or removed</param>
        public DeviceChangedEventArgs(string serialNumber, CompleteDeviceInfo device,
            DeviceStatistics[] statistics, DeviceChanges changes, bool beingAdded)
            : this(serialNumber, device, statistics, changes, beingAdded, null, null)
        {
        }

        /// <summary>
        /// Constructor for device time changed.
        /// </summary>
        /// <param name="serialNumber">Device's serial number</param>
        /// <param name="device">Console information about device, null when device is removed</param>
        /// <param name="statistics">Device statistics</param>
        /// <param name="changes">Device changes</param>
        /// <param name="beingAdded">Flag indicating if device is being added to list, or removed</param>
        /// <param name="deviceTime">Device time</param>
        public DeviceChangedEventArgs(string serialNumber, CompleteDeviceInfo device,
              DeviceStatistics[] statistics, DeviceChanges changes, bool beingAdded, SystemTime deviceTime)
            : this(serialNumber, device, statistics, changes, beingAdded, null, deviceTime)
        {
        }

        /// <summary>
        /// News of changed device
        /// </summary>
        /// <param name="serialNumber">Device's serial number</param>
        /// <param name="device">Console information about device, null when device is removed</param>
        /// <param name="changes"><see cref="DeviceChanges"/></param>
        /// <param name="beingAdded">Flag indicating if device is being added to list, or removed</param>
        /// <param name="fileUpload">File upload information that is sent in an event by device<see cref="DeviceUploadProgressEventArgs"/></param>
        public DeviceChangedEventArgs(string serialNumber, CompleteDeviceInfo device,
            DeviceStatistics[] statistics, DeviceChanges changes, bool beingAdded, FileUpload fileUpload, SystemTime deviceTime)
            : base(serialNumber, device)
        {
            // Properties are assigned before the checks, but a failed check throws, so no
            // half-built instance reaches a caller.
            Changes = changes;
            BeingAdded = beingAdded;
            Statistics = statistics;
            FileUpload = fileUpload;
            DeviceTime = deviceTime;

            // Validate incoming parameters
            if (fileUpload == null)
            {
                // The UploadProgress flag and a FileUpload must come together; a flag without data
                // throws ArgumentNullException.
                if (changes.HasFlag(DeviceChanges.UploadProgress))
                {
                    throw new ArgumentNullException("fileUpload");
                }
            }
            else 
            {
                // FileUpload given without the UploadProgress flag is rejected, so listeners can
                // trust the flag to tell them whether FileUpload is set.
                if (!changes.HasFlag(DeviceChanges.UploadProgress))
                {
                    throw new ArgumentException("Valid fileUpload object, DeviceChanges.UploadProgress no set.");
                }
            }
        }

        /// <summary>
        /// Get flags indicating device fields that have changed.
        /// Mainly used at monitoring startup, as arrays are not compared.
        /// </summary>
        public DeviceChanges Changes { get; private set; }


        /// <summary>
        /// Get a flag indicating if device is being added to list at monitoring startup, or removed.
        /// </summary>
        public bool BeingAdded { get; private set; }

        /// <summary>
        /// Get Statistics for device.
        /// </summary>
        public DeviceStatistics[] Statistics { get; private set; }

        /// <summary>
        /// Get FileUpload if DeviceChanges flag is set.
        /// </summary>
        public FileUpload FileUpload { get; private set; }
        /// <summary>
        /// Get time of device if DeviceChanges flag is set.
        /// </summary>
        public SystemTime DeviceTime { get; private set; }
    }
}
