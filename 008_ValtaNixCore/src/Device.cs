using System;
using System.Collections.Generic;
using System.Net;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// A known device as the clients see it: its information, settings, accessibility, address
    /// and the statistics received for it.
    /// </summary>
    [Serializable]
    public abstract class Device : IDeepCloneable
    {
        /// <summary>
        /// Number of statistics entries kept; older entries are dropped first.
        /// </summary>
        public const int StatsCapacity = 60;

        private List<DeviceStatistics> statistics = new List<DeviceStatistics>();

        public DeviceInfoData DeviceInfo { get; set; }
        public DeviceSettingsData DeviceSettings { get; set; }
        public DeviceAccessibility Accessibility { get; set; }
        public IPAddress Address { get; set; }

        public ICollection<DeviceStatistics> Statistics
        {
            get { return this.statistics.AsReadOnly(); }
        }

        /// <summary>
        /// Appends the entries, null ones skipped, keeping the newest StatsCapacity entries.
        /// </summary>
        public void AddStatsEntries(IEnumerable<DeviceStatistics> newStatistics)
        {
            if (newStatistics == null)
            {
                return;
            }

            foreach (DeviceStatistics entry in newStatistics)
            {
                if (entry != null)
                {
                    this.statistics.Add(entry);
                }
            }

            if (this.statistics.Count > StatsCapacity)
            {
                this.statistics.RemoveRange(0, this.statistics.Count - StatsCapacity);
            }
        }

        public abstract object DeepClone();

        /// <summary>
        /// Copies this device's members into obj: info and settings deep cloned, statistics
        /// entries shared since they are never changed once received.
        /// </summary>
        protected Device DeepClone(Device obj)
        {
            obj.DeviceInfo = this.DeviceInfo != null ? this.DeviceInfo.DeepClone() as DeviceInfoData : null;
            obj.DeviceSettings = this.DeviceSettings != null ? this.DeviceSettings.DeepClone() as DeviceSettingsData : null;
            obj.Accessibility = this.Accessibility;
            obj.Address = this.Address;
            obj.statistics.AddRange(this.statistics);
            return obj;
        }
    }
}
