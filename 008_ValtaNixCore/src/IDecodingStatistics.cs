/*
 * Read-only counters and rates describing decoder throughput, including dropped packets and
 * incomplete and late frames.
 */
namespace ValtaNix.Core
{
    public interface IDecodingStatistics
    {
        ulong ElapsedTimeUsec { get; }
        ulong NbBits { get; }
        double Bitrate { get; }
        ulong NbPackets { get; }
        ulong NbFrames { get; }
        double FrameRate { get; }
        ulong NbPacketsDropped { get; }
        ulong NbIncompleteFrames { get; }
        ulong NbLateFrames { get; }
    }
}
