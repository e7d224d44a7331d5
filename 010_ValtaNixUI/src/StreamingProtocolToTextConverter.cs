/*
 * Converts the core streaming protocol enum to localized text and back for WPF bindings, choosing
 * between unicast and multicast texts loaded once into static fields. Unicast is the fallback in
 * both directions, and null passes through as null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(ValtaNix.Core.StreamingProtocol), typeof(string))]
    public class StreamingProtocolToTextConverter : IValueConverter
    {
        private static readonly string UdpUnicastText = App.LoadString("StreamingProtocol.UdpUnicast");
        private static readonly string UdpMulticastText = App.LoadString("StreamingProtocol.UdpMulticast");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (ValtaNix.Core.StreamingProtocol)value;

            switch (enumValue)
            {
                case ValtaNix.Core.StreamingProtocol.UdpMulticast:
                    return UdpMulticastText;
                // UdpUnicast and any undefined protocol value share this branch and show the
                // unicast text.
                default:
                    return UdpUnicastText;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // Only the multicast text is checked; every other string, including the unicast text
            // or an empty one, yields UdpUnicast.
            if (text == UdpMulticastText)
            {
                return ValtaNix.Core.StreamingProtocol.UdpMulticast;
            }
            else
            {
                return ValtaNix.Core.StreamingProtocol.UdpUnicast;
            }
        }

        #endregion
    }
}
