/*
 * Turns cumulative decoder counter snapshots into three views of bit and frame rate: cumulative
 * since the stream began, current over the last polling interval, and average over a window of up
 * to five snapshots. AddStatistics must get each new snapshot in order. It stores the snapshot in
 * two circular buffers and derives the current and average statistics as differences between a
 * newer and an older snapshot. It then calls ComputeStatsDetails to refresh the six rate
 * properties. Before the first snapshot all rates stay at 0, and the state belongs to this
 * instance, so each stream needs its own accumulator.
 */
using System;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI {
    #region internal class DecoderStatsAccumulator : DependencyObject

    internal class DecoderStatsAccumulator : DependencyObject {
        #region Constants

        /// <summary>
        /// Size of the average window: once it is full, the average spans the newest snapshot and
        /// the one four samples earlier, so it covers four polling intervals.
        /// </summary>
        const uint AverageStatsBufferSize = 5;
        /// <summary>
        /// Two slots are enough for the current rate, which needs only the newest snapshot and the
        /// one just before it.
        /// </summary>
        const uint RecentStatsBufferSize = 2;

        #endregion

        #region Private Data

        /// <summary>
        /// Slot of the newest snapshot in sampleSetStats. The count below stops growing at
        /// AverageStatsBufferSize and shows whether the buffer has wrapped yet.
        /// </summary>
        uint averageSamplesIndex = 0;
        uint averageSamplesCount = 0;

        /// <summary>
        /// Same index and saturating count pair, kept for recentStats.
        /// </summary>
        uint recentSamplesIndex = 0;
        uint recentSamplesCount = 0;

        /// <summary>
        /// The cumulative statistics recieved from the decoder device by polling it
        /// </summary>
        DecodingStreamStatistics cumulativeDecodingStatistics = new DecodingStreamStatistics();

        /// <summary>
        /// The computed latest statistics (not cumulative)
        /// </summary>
        DecodingStreamStatistics currentDecodingStatistics = new DecodingStreamStatistics();

        /// <summary>
        /// The computed average statistics
        /// </summary>
        DecodingStreamStatistics averageDecodingStatistics = new DecodingStreamStatistics();

        /// <summary>
        /// Buffer holds the statistics that we use to compute the average
        /// </summary>
        DecodingStreamStatistics[] sampleSetStats = new DecodingStreamStatistics[AverageStatsBufferSize];

        /// <summary>
        /// Buffer holds the statistics that we use to compute the latest
        /// </summary>
        DecodingStreamStatistics[] recentStats = new DecodingStreamStatistics[RecentStatsBufferSize];

        #endregion

        #region Constructors

        public DecoderStatsAccumulator() {
        }

        #endregion

        #region Properties

        public double CumulativeFrameRate { get; set; }

        public double AverageFrameRate { get; set; }

        public double CurrentFrameRate { get; set; }

        public double CumulativeBitRate { get; set; }

        public double AverageBitRate { get; set; }

        public double CurrentBitRate { get; set; }


        #endregion


        #region Adding statistics

        internal void AddStatistics(DecodingStreamStatistics decodingStatistics) {

            // Snapshots are cumulative, so the latest one is used as the cumulative statistics
            // without change.
            this.cumulativeDecodingStatistics = decodingStatistics;

            //
            // Get most recent stats
            //

            bool firstRecentSample = (this.recentSamplesCount == 0);

            // The very first snapshot goes to slot 0. Later ones advance the index and wrap,
            // overwriting the oldest slot.
            if (firstRecentSample)
            {
                this.recentSamplesIndex = 0;
            }
            else
            {
                this.recentSamplesIndex = (this.recentSamplesIndex + 1) % RecentStatsBufferSize;
            }

            this.recentStats.SetValue(decodingStatistics, this.recentSamplesIndex);
            this.recentSamplesCount = Math.Min(RecentStatsBufferSize, this.recentSamplesCount + 1);

            if (firstRecentSample)
            {
                // With a single snapshot there is nothing earlier to subtract, so the current view
                // equals the cumulative one.
                this.currentDecodingStatistics = decodingStatistics;
            }

            else
            {
                // With two slots the older snapshot is always in the other slot; for example,
                // index 1 gives (1 + 1) % 2 = 0. Subtracting every counter leaves only the
                // activity of the last interval.
                DecodingStreamStatistics olderPosition =
                    (DecodingStreamStatistics)this.recentStats.GetValue((this.recentSamplesIndex + 1) % RecentStatsBufferSize);

                DecodingStreamStatistics newerPosition =
                    (DecodingStreamStatistics)this.recentStats.GetValue(this.recentSamplesIndex);

                currentDecodingStatistics = new DecodingStreamStatistics(
                    newerPosition.ElapsedTime - olderPosition.ElapsedTime,
                    newerPosition.TotalBitCount - olderPosition.TotalBitCount,
                    newerPosition.TotalPacketCount - olderPosition.TotalPacketCount,
                    newerPosition.TotalFrameCount - olderPosition.TotalFrameCount,
                    newerPosition.DroppedPacketCount - olderPosition.DroppedPacketCount,
                    newerPosition.IncompleteFrameCount - olderPosition.IncompleteFrameCount,
                    newerPosition.LateFrameCount - olderPosition.LateFrameCount);
            }

            //
            // Get average stats
            //

            if (this.averageSamplesCount == 0) {
                this.averageSamplesIndex = 0;
            }

            else {
                this.averageSamplesIndex = (this.averageSamplesIndex + 1) % AverageStatsBufferSize;
            }

            this.sampleSetStats.SetValue(decodingStatistics, this.averageSamplesIndex);
            this.averageSamplesCount = Math.Min(AverageStatsBufferSize, this.averageSamplesCount + 1);

            // The same first-sample rule applies here: the average starts out equal to the
            // cumulative snapshot.
            if (this.averageSamplesCount == 1) {
                this.averageDecodingStatistics = decodingStatistics;
            }

            else {

                DecodingStreamStatistics olderPosition;

                // Until the buffer wraps, slots fill from 0 upward, so slot 0 still holds the
                // first snapshot and is the oldest. After 3 snapshots, for example, the average is
                // sample 3 minus sample 1.
                if (this.averageSamplesCount < AverageStatsBufferSize) {
                    olderPosition = (DecodingStreamStatistics)this.sampleSetStats.GetValue(0);
                }

                else {
                    // Once the buffer is full, the slot after the newest holds the oldest. After 7
                    // snapshots the index is 1 and the slots hold samples 6, 7, 3, 4, 5, so slot 2
                    // gives sample 7 minus sample 3.
                    olderPosition = (DecodingStreamStatistics)this.sampleSetStats.GetValue((this.averageSamplesIndex + 1) % AverageStatsBufferSize);
                }

                DecodingStreamStatistics newerPosition =
                    (DecodingStreamStatistics)this.sampleSetStats.GetValue(this.averageSamplesIndex);

                averageDecodingStatistics = new DecodingStreamStatistics(
                    newerPosition.ElapsedTime - olderPosition.ElapsedTime,
                    newerPosition.TotalBitCount - olderPosition.TotalBitCount,
                    newerPosition.TotalPacketCount - olderPosition.TotalPacketCount,
                    newerPosition.TotalFrameCount - olderPosition.TotalFrameCount,
                    newerPosition.DroppedPacketCount - olderPosition.DroppedPacketCount,
                    newerPosition.IncompleteFrameCount - olderPosition.IncompleteFrameCount,
                    newerPosition.LateFrameCount - olderPosition.LateFrameCount);

            }

            // Rates are refreshed only here, after both derived views have been updated from this
            // snapshot.
            ComputeStatsDetails();
        }

        /// <summary>
        /// Each rate is a count divided by the elapsed time of the matching view. A zero elapsed
        /// time gives 0 instead of dividing, which also covers two snapshots taken at the same
        /// time.
        /// </summary>
        private void ComputeStatsDetails() {

            if (cumulativeDecodingStatistics.ElapsedTime != 0) {
                // Bit rates use the elapsed time unscaled: 8,000,000 bits over an elapsed
                // 2,000,000 gives 4.
                this.CumulativeBitRate = (double)cumulativeDecodingStatistics.TotalBitCount / cumulativeDecodingStatistics.ElapsedTime;
            }
            else {
                this.CumulativeBitRate = 0;
            }


            if (averageDecodingStatistics.ElapsedTime != 0) {
                this.AverageBitRate = (double)averageDecodingStatistics.TotalBitCount / averageDecodingStatistics.ElapsedTime;
            }
            else {
                this.AverageBitRate = 0;
            }


            if (currentDecodingStatistics.ElapsedTime != 0) {
                this.CurrentBitRate = (double)currentDecodingStatistics.TotalBitCount / currentDecodingStatistics.ElapsedTime;
            }
            else {
                this.CurrentBitRate = 0;
            }

            if (cumulativeDecodingStatistics.ElapsedTime != 0) {
                // Frame rates first divide the elapsed time by 1,000,000, so 60 frames over an
                // elapsed 2,000,000 gives 60 / 2.0 = 30. The double divisor makes this a
                // floating-point division even without a cast.
                this.CumulativeFrameRate = cumulativeDecodingStatistics.TotalFrameCount / (cumulativeDecodingStatistics.ElapsedTime / 1000000.0);
            }
            else {
                this.CumulativeFrameRate = 0;
            }

            if (averageDecodingStatistics.ElapsedTime != 0) {
                this.AverageFrameRate = (double)averageDecodingStatistics.TotalFrameCount / (averageDecodingStatistics.ElapsedTime / 1000000.0);
            }
            else {
                this.AverageFrameRate = 0;
            }

            if (currentDecodingStatistics.ElapsedTime != 0) {
                this.CurrentFrameRate = (double)currentDecodingStatistics.TotalFrameCount / (currentDecodingStatistics.ElapsedTime / 1000000.0);
            }
            else {
                this.CurrentFrameRate = 0;
            }
        }


        #endregion
    }

    #endregion
}
