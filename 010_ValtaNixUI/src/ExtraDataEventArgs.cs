/*
 * Event payload carrying one DeviceSettingsExtraData instance, fixed at construction for the
 * handlers of the event.
 */
using System;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    public class ExtraDataEventArgs : EventArgs
    {
        public ExtraDataEventArgs(DeviceSettingsExtraData extraData)
        {
            ExtraData = extraData;
        }

        public DeviceSettingsExtraData ExtraData { get; private set; }
    }
}
