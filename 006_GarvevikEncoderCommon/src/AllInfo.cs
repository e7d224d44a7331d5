using System;
using Garvevik.Common;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// State of the encoder and the address it streams to.
    /// </summary>
    [Serializable]
    public class EncodingInfo
    {
        public EncoderState State { get; set; }

        public string StreamAddress { get; set; }
    }

    /// <summary>
    /// Everything an encoder reports about itself in one answer.
    /// </summary>
    [Serializable]
    public class AllInfo
    {
        public GeneralInfo GeneralInfo { get; set; }

        public EncodingInfo EncodingInfo { get; set; }

        public bool VideoInputDetected { get; set; }

        public GarvevikTypes.VideoMode VideoInputMode { get; set; }
    }
}
