/*
 * Converts an RS-232 parity check setting to localized text for WPF bindings and back, treating
 * None as the default for unmatched values and text.
 */
using System;
using System.Windows.Data;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(RS232ParityCheck), typeof(string))]
    class RS232ParityToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            RS232ParityCheck parity = (RS232ParityCheck)value;

            // Parity values not listed here display as the None text.
            switch (parity)
            {
            case RS232ParityCheck.None:
                return NoneText;
            case RS232ParityCheck.Even:
                return EvenText;
            case RS232ParityCheck.Odd:
                return OddText;
            default:
                return NoneText;
            }

        }
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            string parity = value as string;

            // Only Odd and Even are matched. The None text and any other text fall through to
            // None.
            if (parity == OddText)
                return RS232ParityCheck.Odd;
            if (parity == EvenText)
                return RS232ParityCheck.Even;
            
            return RS232ParityCheck.None;
        }

        /// <summary>
        /// Loaded once per type. The None text comes from a general key, not a parity-specific one.
        /// </summary>
        static readonly string EvenText = App.LoadString("Parity.Even");
        static readonly string OddText = App.LoadString("Parity.Odd");
        static readonly string NoneText = App.LoadString("None");

    }
}
