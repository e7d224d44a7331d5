using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Sets the date and time of several devices at once: to the PC's time or to a time the user
    /// chose. The other operations change nothing, as the device controller offers no NTP or time
    /// zone setting.
    /// </summary>
    internal class UIMultiTimeAdjust : DependencyObject, IDisposable
    {
        public static readonly DependencyProperty DateTimeOperationProperty = DependencyProperty.Register("DateTimeOperation", typeof(TimeAdjustOperation), typeof(UIMultiTimeAdjust), new PropertyMetadata(TimeAdjustOperation.KeepCurrent));
        public static readonly DependencyProperty UserDefinedDateTimeProperty = DependencyProperty.Register("UserDefinedDateTime", typeof(DateTime), typeof(UIMultiTimeAdjust));

        private List<UIDevice> devices;

        public UIMultiTimeAdjust(IEnumerable<UIDevice> devices)
        {
            this.devices = devices.ToList();
            UserDefinedDateTime = DateTime.Now;
        }

        public TimeAdjustOperation DateTimeOperation
        {
            get { return (TimeAdjustOperation)GetValue(DateTimeOperationProperty); }
            set { SetValue(DateTimeOperationProperty, value); }
        }

        public DateTime UserDefinedDateTime
        {
            get { return (DateTime)GetValue(UserDefinedDateTimeProperty); }
            set { SetValue(UserDefinedDateTimeProperty, value); }
        }

        /// <summary>
        /// Applies the chosen operation to every device and returns the results of all of them.
        /// </summary>
        public ResultCollection Apply()
        {
            var results = new ResultCollection();
            foreach (UIDevice device in this.devices)
            {
                switch (DateTimeOperation)
                {
                    case TimeAdjustOperation.System:
                        results.Add(device.SetCurrentDateTimeToDevice());
                        break;
                    case TimeAdjustOperation.UserDefined:
                        results.Add(device.SetUserDefinedDateTime(new SystemTime(UserDefinedDateTime)));
                        break;
                }
            }

            return results;
        }

        public void Dispose()
        {
            this.devices.Clear();
        }
    }
}
