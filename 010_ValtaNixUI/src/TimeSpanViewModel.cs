/*
 * Holds one duration for binding and shows it as whole hours, minutes and seconds, with every
 * write raised to at least MinimumValue. A write to Hours, Minutes or Seconds builds a new
 * TimeSpan from that part and the other two current parts. It then goes through the TimeSpan
 * setter, so clamping, the four change notifications and TimeSpanChanged all happen in one place.
 */
using System;
using System.ComponentModel;

namespace ValtaNix.UI
{
    /// <summary>
    /// A duration edited as hours, minutes and seconds. Values set below MinimumValue are raised to it.
    /// </summary>
    internal class TimeSpanViewModel : INotifyPropertyChanged
    {
        private TimeSpan timeSpan;

        public TimeSpanViewModel(TimeSpan timeSpan)
        {
            this.timeSpan = timeSpan;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when TimeSpan changes.
        /// </summary>
        public event EventHandler<TimeSpanEventArgs> TimeSpanChanged;

        public TimeSpan MinimumValue { get; set; }

        public TimeSpan TimeSpan
        {
            get { return this.timeSpan; }
            set
            {
                // Clamping comes before the equality check, so writing a value below the minimum
                // while the field already holds the minimum raises no events.
                TimeSpan newValue = value < this.MinimumValue ? this.MinimumValue : value;
                if (newValue == this.timeSpan)
                {
                    return;
                }

                this.timeSpan = newValue;
                this.OnPropertyChanged("TimeSpan");
                this.OnPropertyChanged("Hours");
                this.OnPropertyChanged("Minutes");
                this.OnPropertyChanged("Seconds");

                EventHandler<TimeSpanEventArgs> handler = this.TimeSpanChanged;
                if (handler != null)
                {
                    handler(this, new TimeSpanEventArgs(newValue));
                }
            }
        }

        public int Hours
        {
            // Uses TotalHours truncated rather than Hours, so 1 day 2 hours shows as 26 instead of
            // 2. The part setters can then rebuild it with new TimeSpan(26, m, s) without losing
            // the day.
            get { return (int)this.timeSpan.TotalHours; }
            set { this.TimeSpan = new TimeSpan(value, this.Minutes, this.Seconds); }
        }

        public int Minutes
        {
            get { return this.timeSpan.Minutes; }
            set { this.TimeSpan = new TimeSpan(this.Hours, value, this.Seconds); }
        }

        public int Seconds
        {
            get { return this.timeSpan.Seconds; }
            // Out-of-range parts carry over: Seconds = 75 on 0:10:00 gives 0:11:15. Any
            // milliseconds are dropped by each part write.
            set { this.TimeSpan = new TimeSpan(this.Hours, this.Minutes, value); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
