/*
 * Event data pairing a serial number with the full device record it refers to; both are fixed at
 * construction.
 */
namespace ValtaNix.Service
{
    using System;

    [Serializable]
    public class CompleteDeviceEventArgs : EventArgs
    {
        public CompleteDeviceEventArgs(string serialNumber, CompleteDeviceInfo device)
        {
            SerialNumber = serialNumber;
            Device = device;
        }

        public string SerialNumber { get; private set; }
        public CompleteDeviceInfo Device { get; private set; }
    }
}
