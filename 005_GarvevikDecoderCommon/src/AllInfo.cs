using System;
using Garvevik.Common;

namespace Garvevik.Decoder.Common
{
    /// <summary>
    /// State of the decoding session.
    /// </summary>
    [Serializable]
    public class DecodingInfo
    {
        public DecoderState State { get; set; }
    }

    /// <summary>
    /// Everything a decoder reports about itself in one answer.
    /// </summary>
    [Serializable]
    public class AllInfo
    {
        public GeneralInfo GeneralInfo { get; set; }

        public DecodingInfo DecodingInfo { get; set; }
    }
}
