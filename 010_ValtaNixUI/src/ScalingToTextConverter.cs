/*
 * Converts the core display scaling enum to localized text and back for WPF bindings, using three
 * texts loaded once into static fields when the type is initialized. Center is the fallback in
 * both directions, and a null value passes through as null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(ValtaNix.Core.DisplayScaling), typeof(string))]
    internal class ScalingToTextConverter : IValueConverter
    {
        private static readonly string CenterText = App.LoadString("DisplayScaling.Center");
        private static readonly string FillText = App.LoadString("DisplayScaling.Fill");
        private static readonly string StretchText = App.LoadString("DisplayScaling.Stretch");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (ValtaNix.Core.DisplayScaling)value;

            switch (enumValue)
            {
                case ValtaNix.Core.DisplayScaling.Fill:
                    return FillText;
                case ValtaNix.Core.DisplayScaling.Stretch:
                    return StretchText;
                // Center and any undefined scaling value both display CenterText.
                default:
                    return CenterText;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // Only the fill and stretch texts are compared; CenterText, an empty string or any
            // other text gives Center.
            if (text == FillText)
            {
                return ValtaNix.Core.DisplayScaling.Fill;
            }
            else if (text == StretchText)
            {
                return ValtaNix.Core.DisplayScaling.Stretch;
            }
            else
            {
                return ValtaNix.Core.DisplayScaling.Center;
            }
        }

        #endregion
    }
}
