using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// One statistics sample of an encoder: the counters of its stream.
    /// </summary>
    [Serializable]
    public class EncoderStatistics : DeviceStatistics
    {
        public EncodingStreamStatistics StreamStatistics { get; set; }
    }

    /// <summary>
    /// Counters of an encoder's stream since it started, elapsed time in microseconds.
    /// </summary>
    [Serializable]
    public class EncodingStreamStatistics
    {
        public EncodingStreamStatistics()
        {
        }

        public EncodingStreamStatistics(ulong elapsedTime, ulong bitCountInLastSecond, ulong frameCountInLastSecond, ulong totalBitCount, ulong totalFrameCount)
        {
            ElapsedTime = elapsedTime;
            BitCountInLastSecond = bitCountInLastSecond;
            FrameCountInLastSecond = frameCountInLastSecond;
            TotalBitCount = totalBitCount;
            TotalFrameCount = totalFrameCount;
        }

        public EncoderState CurrentState { get; set; }
        public ulong ElapsedTime { get; set; }
        public ulong BitCountInLastSecond { get; set; }
        public ulong FrameCountInLastSecond { get; set; }
        public ulong TotalBitCount { get; set; }
        public ulong TotalFrameCount { get; set; }
    }
}
