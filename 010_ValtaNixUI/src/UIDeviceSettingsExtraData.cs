using System;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// The extra data the user entered for the next Apply (e.g. recording credentials); null when
    /// there is none.
    /// </summary>
    internal class UIDeviceSettingsExtraData
    {
        private DeviceSettingsExtraData extraData;

        /// <summary>
        /// Raised with the new extra data whenever it is set or reset.
        /// </summary>
        public event EventHandler<ExtraDataEventArgs> ExtraDataChanged;

        public DeviceSettingsExtraData ExtraData
        {
            get { return this.extraData; }
            set
            {
                this.extraData = value;
                EventHandler<ExtraDataEventArgs> handler = this.ExtraDataChanged;
                if (handler != null)
                {
                    handler(this, new ExtraDataEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Drops the extra data once it has been applied.
        /// </summary>
        public void ResetExtraData()
        {
            this.ExtraData = null;
        }
    }
}
