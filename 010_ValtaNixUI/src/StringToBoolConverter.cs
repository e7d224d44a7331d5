/*
 * Reports whether a bound string has content: null and empty give false, and any other string,
 * even whitespace, gives true. Converting back always yields null.
 */
using System;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(string), typeof(bool))]
    class StringToBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !string.IsNullOrEmpty((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
