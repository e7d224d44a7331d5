/*
 * Shows encoder statistics as WPF dependency properties that views can bind to. Each sample passed
 * to AddStatistics goes into a private accumulator, and six figures read back from it are then
 * copied into the properties. The setters are private, so AddStatistics is the only way these
 * values change. Dependency property change notification then updates any bindings.
 */
using System.Windows;

namespace ValtaNix.UI
{
    internal class UIEncoderStatistics : UIDeviceStatistics
    {
        /// <summary>
        /// Owned by this instance, it keeps the running state across AddStatistics calls; the
        /// properties only hold snapshots of it.
        /// </summary>
        private EncoderStatsAccumulator encoderStatistics = new EncoderStatsAccumulator();

        /// <summary>
        /// Registered without metadata, so each of these properties reads as the double default of
        /// 0 until the first sample arrives.
        /// </summary>
        public static readonly DependencyProperty AvgFrameRateProperty = DependencyProperty.Register("AvgFrameRate", typeof(double), typeof(UIEncoderStatistics));
        public static readonly DependencyProperty AvgBitRateProperty = DependencyProperty.Register("AvgBitRate", typeof(double), typeof(UIEncoderStatistics));

        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(UIEncoderStatistics));
        public static readonly DependencyProperty BitRateProperty = DependencyProperty.Register("BitRate", typeof(double), typeof(UIEncoderStatistics));

        public static readonly DependencyProperty FrameRateLastSecProperty = DependencyProperty.Register("FrameRateLastSec", typeof(double), typeof(UIEncoderStatistics));
        public static readonly DependencyProperty BitRateLastSecProperty = DependencyProperty.Register("BitRateLastSec", typeof(double), typeof(UIEncoderStatistics));

        public UIEncoderStatistics()
        {
        }

        public double AvgBitRate
        {
            get { return (double)GetValue(AvgBitRateProperty); }
            private set { SetValue(AvgBitRateProperty, value); }
        }
        public double AvgFrameRate
        {
            get { return (double)GetValue(AvgFrameRateProperty); }
            private set { SetValue(AvgFrameRateProperty, value); }
        }
        public double BitRate
        {
            get { return (double)GetValue(BitRateProperty); }
            private set { SetValue(BitRateProperty, value); }
        }
        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            private set { SetValue(FrameRateProperty, value); }
        }
        public double BitRateLastSec
        {
            get { return (double)GetValue(BitRateLastSecProperty); }
            private set { SetValue(BitRateLastSecProperty, value); }
        }
        public double FrameRateLastSec
        {
            get { return (double)GetValue(FrameRateLastSecProperty); }
            private set { SetValue(FrameRateLastSecProperty, value); }
        }

        /// <summary>
        /// The sample is added before the six figures are read, so the properties reflect this
        /// sample. SetValue on a WPF DependencyObject checks thread access, so this is expected to
        /// run on the thread that owns the object.
        /// </summary>
        public void AddStatistics(ValtaNix.Core.EncodingStreamStatistics encodingStats)
        {
            this.encoderStatistics.AddStatistics(encodingStats);

            this.AvgBitRate = this.encoderStatistics.AverageBitRate;
            this.AvgFrameRate = this.encoderStatistics.AverageFrameRate;
            this.BitRate = this.encoderStatistics.BitRate;
            this.FrameRate = this.encoderStatistics.FrameRate;
            this.BitRateLastSec = this.encoderStatistics.BitRateLastSec;
            this.FrameRateLastSec = this.encoderStatistics.FrameRateLastSec;
        }
    }
}
