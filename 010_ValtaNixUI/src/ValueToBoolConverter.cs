using System;
using System.Windows.Data;

namespace ValtaNix.UI
{
    /// <summary>
    /// Gives true when the value's text equals the parameter, e.g. an enum member name or "False",
    /// so a radio button shows one choice of a property. Checking the button writes the parameter
    /// back as the property's type; unchecking writes nothing.
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    class ValueToBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!true.Equals(value))
            {
                return Binding.DoNothing;
            }

            return targetType.IsEnum ? Enum.Parse(targetType, (string)parameter) : System.Convert.ChangeType(parameter, targetType, culture);
        }
        #endregion
    }
}
