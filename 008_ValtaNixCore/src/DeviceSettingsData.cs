using System;
using System.Collections.Generic;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Settings every device has: its name, HDMI output and network adapters.
    /// </summary>
    [Serializable]
    public abstract class DeviceSettingsData : IDeepCloneable
    {
        protected DeviceSettingsData()
        {
            FriendlyName = string.Empty;
            HdmiDisplay = new VideoOutData();
            AllNetworkData = new Dictionary<string, NetworkConfigData>();
        }

        public string FriendlyName { get; set; }
        public bool HdmiAudioOut { get; set; }
        public VideoOutData HdmiDisplay { get; set; }

        // Network configuration by adapter name
        public Dictionary<string, NetworkConfigData> AllNetworkData { get; set; }

        /// <summary>
        /// True when both hold the same adapters with equal configurations; two nulls are equal.
        /// </summary>
        public static bool IsAllNetworkDataEqual(IDictionary<string, NetworkConfigData> left, IDictionary<string, NetworkConfigData> right)
        {
            if (left == null || right == null)
            {
                return left == right;
            }

            if (left.Count != right.Count)
            {
                return false;
            }

            foreach (var pair in left)
            {
                NetworkConfigData other;
                if (!right.TryGetValue(pair.Key, out other) || pair.Value != other)
                {
                    return false;
                }
            }

            return true;
        }

        public abstract object DeepClone();

        /// <summary>
        /// Copies this settings' members into obj, nested objects deep cloned.
        /// </summary>
        protected DeviceSettingsData DeepClone(DeviceSettingsData obj)
        {
            obj.FriendlyName = this.FriendlyName;
            obj.HdmiAudioOut = this.HdmiAudioOut;
            obj.HdmiDisplay = this.HdmiDisplay != null ? this.HdmiDisplay.DeepClone() as VideoOutData : null;
            obj.AllNetworkData = null;
            if (this.AllNetworkData != null)
            {
                obj.AllNetworkData = new Dictionary<string, NetworkConfigData>();
                foreach (var pair in this.AllNetworkData)
                {
                    obj.AllNetworkData.Add(pair.Key, pair.Value != null ? pair.Value.DeepClone() as NetworkConfigData : null);
                }
            }

            return obj;
        }
    }
}
