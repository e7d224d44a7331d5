using System.Collections.Generic;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// A decoder's statistics: DecoderStatsAccumulator computes the rates from the polled samples
    /// of its first stream.
    /// </summary>
    internal class UIDecoderStatistics : UIDeviceStatistics
    {
        private DecoderStatsAccumulator decoderStatistics = new DecoderStatsAccumulator();

        /// <summary>
        /// Feeds the sample of the first stream to the accumulator.
        /// </summary>
        public void AddStatistics(IDictionary<DecodeStreamId, DecodingStreamStatistics> statisticsByStreamId)
        {
            this.decoderStatistics.AddStatistics(statisticsByStreamId[DecodeStreamId.Stream1]);
        }
    }
}
