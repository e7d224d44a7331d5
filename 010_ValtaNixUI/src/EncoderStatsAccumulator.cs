/*
 * Turns cumulative encoder snapshots into overall and windowed rates. AddStatistics stores each
 * snapshot in a five-slot circular buffer and derives a windowed view as the newest buffered
 * snapshot minus the oldest. ComputeStatsDetails then sets the rate properties from the latest
 * snapshot and that view. The per-last-second counts come from the newest snapshot without any
 * differencing. Snapshots must arrive in order, and every rate stays 0 until the first one.
 */
using System;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI {
    #region internal class EncoderStatsAccumulator

    internal class EncoderStatsAccumulator : DependencyObject {
        /// <summary>
        /// Window size: when the buffer is full, the average covers the newest snapshot minus the
        /// one four samples before it.
        /// </summary>
        const uint CurrentStatsBufferSize = 5;

        uint statsBufferIndex = 0;
        uint statsBufferCount = 0;

        EncodingStreamStatistics latestStatistics = new EncodingStreamStatistics();
        EncodingStreamStatistics averageStatistics = new EncodingStreamStatistics();
        EncodingStreamStatistics[] statsSampleSetBuffer = new EncodingStreamStatistics[CurrentStatsBufferSize];

        public EncoderStatsAccumulator() {
        }

        public double AverageFrameRate { get; set; }

        public double AverageBitRate { get; set; }

        public double FrameRate { get; set; }

        public double BitRate { get; set; }

        public double BitRateLastSec { get; set; }

        public double FrameRateLastSec { get; set; }

        internal void AddStatistics(EncodingStreamStatistics encodingStatistics) {

            this.latestStatistics = encodingStatistics;

            // Slot 0 takes the first snapshot. Later ones advance the index and wrap, replacing
            // the oldest.
            if (this.statsBufferCount == 0) {
                this.statsBufferIndex = 0;
            }

            else {
                this.statsBufferIndex = (this.statsBufferIndex + 1) % CurrentStatsBufferSize;
            }

            this.statsSampleSetBuffer.SetValue(encodingStatistics, this.statsBufferIndex);
            this.statsBufferCount = Math.Min(CurrentStatsBufferSize, this.statsBufferCount + 1);

            // With one snapshot nothing can be subtracted, so the windowed view is that snapshot
            // itself.
            if (this.statsBufferCount == 1) {
                this.averageStatistics = encodingStatistics;
            }
            else {

                EncodingStreamStatistics olderPosition;

                // Before the buffer wraps, slot 0 is the oldest; afterwards the slot after the
                // newest is. Index 4 after five snapshots gives slot 0, and index 0 after six
                // gives slot 1, which holds sample 2.
                if (this.statsBufferCount < CurrentStatsBufferSize) {
                    olderPosition = (EncodingStreamStatistics)this.statsSampleSetBuffer.GetValue(0);
                }

                else {
                    olderPosition = (EncodingStreamStatistics)this.statsSampleSetBuffer.GetValue((this.statsBufferIndex + 1) % CurrentStatsBufferSize);
                }

                EncodingStreamStatistics newerPosition =
                    (EncodingStreamStatistics)this.statsSampleSetBuffer.GetValue(this.statsBufferIndex);

                this.averageStatistics = new EncodingStreamStatistics(
                    newerPosition.ElapsedTime - olderPosition.ElapsedTime,
                    newerPosition.BitCountInLastSecond,     // not averaged
                    newerPosition.FrameCountInLastSecond,   // not averaged
                    newerPosition.TotalBitCount - olderPosition.TotalBitCount,
                    newerPosition.TotalFrameCount - olderPosition.TotalFrameCount);
            }

            ComputeStatsDetails();
        }

        private void ComputeStatsDetails() {

            if (this.latestStatistics.ElapsedTime != 0) {
                this.BitRate = (double)this.latestStatistics.TotalBitCount / this.latestStatistics.ElapsedTime;
                // The last-second bit count is only scaled by 1,000,000 (4,500,000 becomes 4.5),
                // not divided by time. It is still reset to 0 whenever the latest elapsed time is
                // 0.
                this.BitRateLastSec = (double)this.latestStatistics.BitCountInLastSecond / 1000000;
            }

            else {
                this.BitRate = 0;
                this.BitRateLastSec = 0;
            }

            if (this.averageStatistics.ElapsedTime != 0) {
                this.AverageBitRate = (double)this.averageStatistics.TotalBitCount / this.averageStatistics.ElapsedTime;
            }

            else {
                this.AverageBitRate = 0;
            }


            if (this.latestStatistics.ElapsedTime != 0) {
                this.FrameRate = this.latestStatistics.TotalFrameCount / (this.latestStatistics.ElapsedTime / 1000000.0);
                // The last-second frame count is reported exactly as received.
                this.FrameRateLastSec = this.latestStatistics.FrameCountInLastSecond;
            }
            else
            {
                this.FrameRate = 0;
                this.FrameRateLastSec = 0;
            }

            if (this.averageStatistics.ElapsedTime != 0)
            {
                this.AverageFrameRate = (double)this.averageStatistics.TotalFrameCount / (this.averageStatistics.ElapsedTime / 1000000.0);
            }

            else
            {
                this.AverageFrameRate = 0;
            }
        }
    }
    #endregion
}
