using Garvevik.Decoder;
using Garvevik.Encoder;
using System;
using System.Timers;

namespace ValtaNix.Service
{
    [Serializable]
    public class DeviceDiscoveryStateEventArgs : BasicDeviceEventArgs
    {
        public DeviceDiscoveryStateEventArgs(BasicDeviceInfo device, DeviceDiscoveryState state) : base(device)
        {
            State = state;
        }
        public DeviceDiscoveryState State {	get; private set; }
    }
}
