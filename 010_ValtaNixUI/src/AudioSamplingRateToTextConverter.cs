/*
 * Translates the core audio sampling rate enum into localized display text and back for WPF
 * bindings. The three texts come from App.LoadString once, when the type is initialized. A null
 * value passes through as null in both directions, and 32000 Hz is the fallback in each.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(ValtaNix.Core.AudioSamplingRate), typeof(string))]
    internal class AudioSamplingRateToTextConverter : IValueConverter
    {
        private static readonly string Sampling32kHzText = App.LoadString("AudioSamplingRate.At32000HZ");
        private static readonly string Sampling44kHzText = App.LoadString("AudioSamplingRate.At44100HZ");
        private static readonly string Sampling48kHzText = App.LoadString("AudioSamplingRate.At48000HZ");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (ValtaNix.Core.AudioSamplingRate)value;

            switch (enumValue)
            {
                case ValtaNix.Core.AudioSamplingRate.At48000HZ:
                    return Sampling48kHzText;
                case ValtaNix.Core.AudioSamplingRate.At44100HZ:
                    return Sampling44kHzText;
                // At32000HZ and any value not listed above both fall to this branch, so an
                // undefined rate is displayed as the 32 kHz text.
                default:
                    return Sampling32kHzText;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // Any text other than the 44.1 kHz or 48 kHz strings, including the 32 kHz text
            // itself, maps back to At32000HZ.
            if (text == Sampling44kHzText)
            {
                return ValtaNix.Core.AudioSamplingRate.At44100HZ;
            }
            else if (text == Sampling48kHzText)
            {
                return ValtaNix.Core.AudioSamplingRate.At48000HZ;
            }
            else
            {
                return ValtaNix.Core.AudioSamplingRate.At32000HZ;
            }
        }

        #endregion
    }
}
