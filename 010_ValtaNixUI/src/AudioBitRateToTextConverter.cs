/*
 * Maps the core audio bitrate enum to localized display text and back for WPF bindings. The four
 * texts are fetched through App.LoadString once, when the type is initialized, and all instances
 * share them. ConvertBack compares the incoming string with these same cached texts, so a round
 * trip works only when the bound text is exactly one of them. Both directions use the 96K setting
 * as the fallback.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(ValtaNix.Core.AudioBitrate), typeof(string))]
    internal class AudioBitRateToTextConverter : IValueConverter
    {
        private static readonly string BitRate96Text = App.LoadString("AudioBitrate.At96K");
        private static readonly string BitRate128Text = App.LoadString("AudioBitrate.At128K");
        private static readonly string BitRate192Text = App.LoadString("AudioBitrate.At192K");
        private static readonly string BitRate256Text = App.LoadString("AudioBitrate.At256K");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (ValtaNix.Core.AudioBitrate)value;

            switch (enumValue)
            {
                case ValtaNix.Core.AudioBitrate.At96K:
                    return BitRate96Text;
                case ValtaNix.Core.AudioBitrate.At128K:
                    return BitRate128Text;
                case ValtaNix.Core.AudioBitrate.At192K:
                    return BitRate192Text;
                case ValtaNix.Core.AudioBitrate.At256K:
                    return BitRate256Text;
                // Any value outside the four named members, such as an undefined number cast to
                // the enum, is shown as the 96K text.
                default:
                    return BitRate96Text;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // There is no branch for BitRate96Text; that text reaches At96K through the final
            // else, as does any unmatched string, including an empty one.
            if (text == BitRate128Text)
            {
                return ValtaNix.Core.AudioBitrate.At128K;
            }
            else if (text == BitRate192Text)
            {
                return ValtaNix.Core.AudioBitrate.At192K;
            }
            else if (text == BitRate256Text)
            {
                return ValtaNix.Core.AudioBitrate.At256K;
            }
            else
            {
                return ValtaNix.Core.AudioBitrate.At96K;
            }
        }

        #endregion
    }
}
