/*
 * Encoder contract that adds run state, stream address, encoder parameters, current and average
 * statistics, video input info, and Start/Stop to the general device contract.
 */
using System;
using Garvevik.Common;

namespace ValtaNix.Core
{
    /// <summary>
    /// Equatable interface representing a remote Garvevik Encoder.
    /// </summary>
    public interface IGarvevikEncoder : IGarvevikDevice, IEquatable<IGarvevikDevice>, IEquatable<IGarvevikEncoder>
    {
        EncoderState State { get; }

        string StreamAddress { get; }

        AllEncoderParameters AllEncoderParameters { get; }

        IEncodingStatistics EncodingStatistics { get; }

        IEncodingStatistics AverageEncodingStatistics { get; }

        VideoInputInfo VideoInputInfo { get; }

        Result Start();

        Result Stop();
    }
}
