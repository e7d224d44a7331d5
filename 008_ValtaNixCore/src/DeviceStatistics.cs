using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// One statistics sample of a device.
    /// </summary>
    [Serializable]
    public abstract class DeviceStatistics
    {
    }
}
