using System;
using System.Collections.Generic;

namespace ValtaNix.Core
{
    /// <summary>
    /// Settings of a decoder: what to do with each stream and where it comes from, the video
    /// output and the fail-safe file use.
    /// </summary>
    [Serializable]
    public class DecoderSettingsData : DeviceSettingsData
    {
        /// <summary>
        /// Starts with Stream1 stopped and with an empty address.
        /// </summary>
        public DecoderSettingsData()
        {
            ActionByStreamId = new Dictionary<DecodeStreamId, StreamAction>();
            ActionByStreamId.Add(DecodeStreamId.Stream1, StreamAction.Stop);
            StreamDataByStreamId = new Dictionary<DecodeStreamId, DecodingStreamData>();
            StreamDataByStreamId.Add(DecodeStreamId.Stream1, new DecodingStreamData());
            DecoderVideoOut = new VideoOutData();
        }

        public Dictionary<DecodeStreamId, StreamAction> ActionByStreamId { get; set; }
        public Dictionary<DecodeStreamId, DecodingStreamData> StreamDataByStreamId { get; set; }
        public VideoOutData DecoderVideoOut { get; set; }
        public bool EnableFailsafe { get; set; }

        // Seconds without a stream before the fail-safe file is shown
        public int FailsafeDelay { get; set; }

        public override object DeepClone()
        {
            var obj = new DecoderSettingsData();
            base.DeepClone(obj);
            obj.ActionByStreamId = this.ActionByStreamId != null ? new Dictionary<DecodeStreamId, StreamAction>(this.ActionByStreamId) : null;
            obj.StreamDataByStreamId = null;
            if (this.StreamDataByStreamId != null)
            {
                obj.StreamDataByStreamId = new Dictionary<DecodeStreamId, DecodingStreamData>();
                foreach (var pair in this.StreamDataByStreamId)
                {
                    obj.StreamDataByStreamId.Add(pair.Key, pair.Value != null ? pair.Value.DeepClone() as DecodingStreamData : null);
                }
            }

            obj.DecoderVideoOut = this.DecoderVideoOut != null ? this.DecoderVideoOut.DeepClone() as VideoOutData : null;
            obj.EnableFailsafe = this.EnableFailsafe;
            obj.FailsafeDelay = this.FailsafeDelay;
            return obj;
        }
    }
}
