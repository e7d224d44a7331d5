/*
 * Event payload carrying one TimeSpan, set in the constructor and read-only from outside.
 */
using System;

namespace ValtaNix.UI
{
    public class TimeSpanEventArgs : EventArgs
    {
        public TimeSpanEventArgs(TimeSpan timespan)
        {
            TimeSpan = timespan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }
}
