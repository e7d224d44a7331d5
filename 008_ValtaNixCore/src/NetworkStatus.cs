using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// State of one network port: link up or down, speed in Mbps and duplex.
    /// </summary>
    [Serializable]
    public class NetworkStatus : IDeepCloneable
    {
        public bool LinkStatus { get; set; }
        public int Speed { get; set; }
        public NetworkDuplex Duplex { get; set; }

        public object DeepClone()
        {
            return this.MemberwiseClone();
        }
    }
}
