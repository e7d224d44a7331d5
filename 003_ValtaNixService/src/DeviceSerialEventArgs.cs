/*
 * Carries a device serial number to handlers, such as DevicePinger.DeviceLost subscribers.
 */
using System;

namespace ValtaNix.Service
{
    internal class DeviceSerialEventArgs : EventArgs
    {
        public DeviceSerialEventArgs(string serial)
        {
            Serial = serial;
        }

        public string Serial { get; private set; }
    }
}
