using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Data sent to a device along with its settings but not kept as part of them; no caller
    /// fills it yet, so it is sent empty.
    /// </summary>
    [Serializable]
    public class DeviceSettingsExtraData
    {
    }
}
