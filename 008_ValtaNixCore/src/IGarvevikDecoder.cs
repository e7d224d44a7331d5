/*
 * Decoder contract that adds run state, decoder parameters, three views of decoding statistics,
 * and Start/Stop to the general device contract.
 */
using System;
using Garvevik.Common;

namespace ValtaNix.Core
{
    /// <summary>
    /// Equatable interface representing a remote Garvevik Decoder.
    /// </summary>
    public interface IGarvevikDecoder : IGarvevikDevice, IEquatable<IGarvevikDecoder>
    {
        DecoderState State { get; }
    
        AllDecoderParameters AllDecoderParameters { get; }

        IDecodingStatistics CumulativeDecodingStatistics { get; }

        IDecodingStatistics CurrentDecodingStatistics { get; }

        IDecodingStatistics AverageDecodingStatistics { get; }


        Result Start();
        Result Stop();
    }
}
