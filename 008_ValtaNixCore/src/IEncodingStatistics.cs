/*
 * Read-only totals, rates and last-second bit and frame counts describing one encoder's output.
 */
namespace ValtaNix.Core
{
    public interface IEncodingStatistics
    {
        ulong ElapsedTimeUsec { get; }
        ulong NbBits { get; }
        double Bitrate { get; }
        ulong NbFrames { get; }
        double FrameRate { get; }
        ulong NbBitsLastSec { get; }
        ulong NbFramesLastSec { get; }
    }
}
