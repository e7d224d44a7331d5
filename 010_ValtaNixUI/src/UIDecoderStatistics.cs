using System.Collections.Generic;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Exposes a decoder's rates, computed by DecoderStatsAccumulator from the polled samples of
    /// its first stream, as dependency properties so WPF bindings refresh when a sample arrives.
    /// </summary>
    internal class UIDecoderStatistics : UIDeviceStatistics
    {
        private DecoderStatsAccumulator decoderStatistics = new DecoderStatsAccumulator();

        public static readonly DependencyProperty CumulativeFrameRateProperty = DependencyProperty.Register("CumulativeFrameRate", typeof(double), typeof(UIDecoderStatistics));
        public static readonly DependencyProperty AverageFrameRateProperty = DependencyProperty.Register("AverageFrameRate", typeof(double), typeof(UIDecoderStatistics));
        public static readonly DependencyProperty CurrentFrameRateProperty = DependencyProperty.Register("CurrentFrameRate", typeof(double), typeof(UIDecoderStatistics));
        public static readonly DependencyProperty CumulativeBitRateProperty = DependencyProperty.Register("CumulativeBitRate", typeof(double), typeof(UIDecoderStatistics));
        public static readonly DependencyProperty AverageBitRateProperty = DependencyProperty.Register("AverageBitRate", typeof(double), typeof(UIDecoderStatistics));
        public static readonly DependencyProperty CurrentBitRateProperty = DependencyProperty.Register("CurrentBitRate", typeof(double), typeof(UIDecoderStatistics));

        public double CumulativeFrameRate
        {
            get { return (double)GetValue(CumulativeFrameRateProperty); }
            private set { SetValue(CumulativeFrameRateProperty, value); }
        }

        public double AverageFrameRate
        {
            get { return (double)GetValue(AverageFrameRateProperty); }
            private set { SetValue(AverageFrameRateProperty, value); }
        }

        public double CurrentFrameRate
        {
            get { return (double)GetValue(CurrentFrameRateProperty); }
            private set { SetValue(CurrentFrameRateProperty, value); }
        }

        public double CumulativeBitRate
        {
            get { return (double)GetValue(CumulativeBitRateProperty); }
            private set { SetValue(CumulativeBitRateProperty, value); }
        }

        public double AverageBitRate
        {
            get { return (double)GetValue(AverageBitRateProperty); }
            private set { SetValue(AverageBitRateProperty, value); }
        }

        public double CurrentBitRate
        {
            get { return (double)GetValue(CurrentBitRateProperty); }
            private set { SetValue(CurrentBitRateProperty, value); }
        }

        /// <summary>
        /// Feeds the sample of the first stream to the accumulator, then copies the rates out.
        /// </summary>
        public void AddStatistics(IDictionary<DecodeStreamId, DecodingStreamStatistics> statisticsByStreamId)
        {
            this.decoderStatistics.AddStatistics(statisticsByStreamId[DecodeStreamId.Stream1]);

            this.CumulativeFrameRate = this.decoderStatistics.CumulativeFrameRate;
            this.AverageFrameRate = this.decoderStatistics.AverageFrameRate;
            this.CurrentFrameRate = this.decoderStatistics.CurrentFrameRate;
            this.CumulativeBitRate = this.decoderStatistics.CumulativeBitRate;
            this.AverageBitRate = this.decoderStatistics.AverageBitRate;
            this.CurrentBitRate = this.decoderStatistics.CurrentBitRate;
        }
    }
}
