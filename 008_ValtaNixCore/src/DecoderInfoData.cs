using System;
using System.Collections.Generic;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Information a decoder reports: its state, fail-safe file and streams.
    /// </summary>
    [Serializable]
    public class DecoderInfoData : DeviceInfoData
    {
        public DecoderInfoData()
        {
            FailsafeInfo = new FailsafeInfoData();
            InfoByStreamId = new Dictionary<DecodeStreamId, DecodingStreamInfo>();
        }

        public DecoderState State { get; set; }
        public FailsafeInfoData FailsafeInfo { get; set; }
        public Dictionary<DecodeStreamId, DecodingStreamInfo> InfoByStreamId { get; set; }

        public override object DeepClone()
        {
            var obj = new DecoderInfoData();
            base.DeepClone(obj);
            obj.State = this.State;
            obj.FailsafeInfo = this.FailsafeInfo != null ? this.FailsafeInfo.DeepClone() as FailsafeInfoData : null;
            obj.InfoByStreamId = null;
            if (this.InfoByStreamId != null)
            {
                obj.InfoByStreamId = new Dictionary<DecodeStreamId, DecodingStreamInfo>();
                foreach (var pair in this.InfoByStreamId)
                {
                    obj.InfoByStreamId.Add(pair.Key, pair.Value != null ? pair.Value.DeepClone() as DecodingStreamInfo : null);
                }
            }

            return obj;
        }
    }

    /// <summary>
    /// The fail-safe file a decoder holds and the room left for it, sizes in bytes.
    /// </summary>
    [Serializable]
    public class FailsafeInfoData : IDeepCloneable
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public long FreeSpaceSize { get; set; }
        public long TotalSize { get; set; }

        public object DeepClone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// What a decoder reports about one of its streams: the video mode it decodes.
    /// </summary>
    [Serializable]
    public class DecodingStreamInfo : IDeepCloneable
    {
        public DecodingStreamInfo()
        {
            Information = new VideoMode();
        }

        public VideoMode Information { get; set; }

        public object DeepClone()
        {
            return new DecodingStreamInfo { Information = Information != null ? Information.DeepClone() as VideoMode : null };
        }
    }
}
