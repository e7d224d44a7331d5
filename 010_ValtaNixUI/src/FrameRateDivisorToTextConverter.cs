/*
 * Converts the core capture frame rate divider enum to localized text and back for WPF bindings.
 * Eight texts, one per divider from 1 to 30, are loaded once into static fields when the type is
 * initialized. Convert picks a text with a switch, and ConvertBack walks an if chain over the same
 * cached texts. Both must stay in step when a divider is added, and By1 is the fallback in each.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(ValtaNix.Core.CaptureFpsDivider), typeof(string))]
    internal class FrameRateDivisorToTextConverter : IValueConverter
    {
        /// <summary>
        /// Each text here must also appear in both the switch in Convert and the if chain in
        /// ConvertBack, or that divider falls back to By1.
        /// </summary>
        private static readonly string DivBy1Text = App.LoadString("CaptureFpsDivider.By1");
        private static readonly string DivBy2Text = App.LoadString("CaptureFpsDivider.By2");
        private static readonly string DivBy3Text = App.LoadString("CaptureFpsDivider.By3");
        private static readonly string DivBy5Text = App.LoadString("CaptureFpsDivider.By5");
        private static readonly string DivBy6Text = App.LoadString("CaptureFpsDivider.By6");
        private static readonly string DivBy10Text = App.LoadString("CaptureFpsDivider.By10");
        private static readonly string DivBy15Text = App.LoadString("CaptureFpsDivider.By15");
        private static readonly string DivBy30Text = App.LoadString("CaptureFpsDivider.By30");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (ValtaNix.Core.CaptureFpsDivider)value;

            switch (enumValue)
            {
                case ValtaNix.Core.CaptureFpsDivider.By2:
                    return DivBy2Text;
                case ValtaNix.Core.CaptureFpsDivider.By3:
                    return DivBy3Text;
                case ValtaNix.Core.CaptureFpsDivider.By5:
                    return DivBy5Text;
                case ValtaNix.Core.CaptureFpsDivider.By6:
                    return DivBy6Text;
                case ValtaNix.Core.CaptureFpsDivider.By10:
                    return DivBy10Text;
                case ValtaNix.Core.CaptureFpsDivider.By15:
                    return DivBy15Text;
                case ValtaNix.Core.CaptureFpsDivider.By30:
                    return DivBy30Text;
                // By1 has no case, so it and any undefined value, such as a number cast to the
                // enum, show DivBy1Text.
                default:
                    return DivBy1Text;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // The checks run in order from By2 to By30, so if two loaded texts were identical the
            // earlier divider would win. For example, DivBy10Text returns By10 after four failed
            // comparisons.
            if (text == DivBy2Text)
            {
                return ValtaNix.Core.CaptureFpsDivider.By2;
            }
            else if (text == DivBy3Text)
            {
                return ValtaNix.Core.CaptureFpsDivider.By3;
            }
            else if (text == DivBy5Text)
            {
                return ValtaNix.Core.CaptureFpsDivider.By5;
            }
            else if (text == DivBy6Text)
            {
                return ValtaNix.Core.CaptureFpsDivider.By6;
            }
            else if (text == DivBy10Text)
            {
                return ValtaNix.Core.CaptureFpsDivider.By10;
            }
            else if (text == DivBy15Text)
            {
                return ValtaNix.Core.CaptureFpsDivider.By15;
            }
            else if (text == DivBy30Text)
            {
                return ValtaNix.Core.CaptureFpsDivider.By30;
            }
            else
            {
                // Any unmatched string, the By1 text among them, converts back to By1.
                return ValtaNix.Core.CaptureFpsDivider.By1;
            }
        }

        #endregion
    }
}
