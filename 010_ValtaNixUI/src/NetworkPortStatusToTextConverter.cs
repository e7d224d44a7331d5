/*
 * Builds a one-line, read-only description of a network port's link from its status: link up or
 * down, then speed and duplex when the link is up. ConvertBack always returns null, so a binding
 * cannot write text back through this converter.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(NetworkStatus), typeof(string))]
    class NetworkPortStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            NetworkStatus status = (NetworkStatus)value;

            StringBuilder builder = new StringBuilder();

            // A down link produces only the disconnected text, with no speed or duplex.
            if (!status.LinkStatus)
            {
                builder.Append(DisconnectedText);
            }
            else
            {
                builder.Append(ConnectedText);

                // Speeds above 999 are shown in gigabits. For example, 1000 becomes "1" and 2500
                // becomes "2.5" (the decimal separator follows the thread's current culture),
                // while 100 stays "100" with the megabit unit. The trailing slash joins the unit
                // to the duplex text appended next.
                if (status.Speed > 999)
                {
                    builder.AppendFormat(", {0} {1}/",
                        ((double)status.Speed / 1000.0).ToString(),
                        GbpsText);
                }
                else
                {
                    builder.AppendFormat(", {0} {1}/",
                        status.Speed.ToString(),
                        MbpsText);
                }

                // Any duplex value other than Full shows the half-duplex text.
                if (status.Duplex == NetworkDuplex.Full)
                {
                    builder.Append(FullDuplexText);
                }
                else
                {
                    builder.Append(HalfDuplexText);
                }
            }

            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// These fields are static, so the texts are loaded once for the type and shared by every
        /// instance.
        /// </summary>
        static readonly string ConnectedText = App.LoadString("NetworkPortStatus.Connected");
        static readonly string DisconnectedText = App.LoadString("NetworkPortStatus.Disconnected");
        static readonly string FullDuplexText = App.LoadString("NetworkDuplex.Full");
        static readonly string HalfDuplexText = App.LoadString("NetworkDuplex.Half");
        static readonly string MbpsText = App.LoadString("MegabitsPerSecond");
        static readonly string GbpsText = App.LoadString("GigabitsPerSecond");
    }
}
