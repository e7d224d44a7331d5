/*
 * Converts the core encoding preset enum to one of two localized texts and back for WPF bindings,
 * with the texts loaded once into static fields. Only BetterSpeed is tested explicitly, so
 * BetterQuality is what every other input produces.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(ValtaNix.Core.EncodingPreset), typeof(string))]
    internal class EncodingPresetToTextConverter : IValueConverter
    {
        private static readonly string FavorSpeedText = App.LoadString("EncodingPreset.BetterSpeed");
        private static readonly string FavorQualityText = App.LoadString("EncodingPreset.BetterQuality");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (ValtaNix.Core.EncodingPreset)value;

            switch (enumValue)
            {
                case ValtaNix.Core.EncodingPreset.BetterSpeed:
                    return FavorSpeedText;
                // BetterQuality and any undefined enum value both display the quality text.
                default:
                    return FavorQualityText;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // Any non-matching string, including the quality text itself or an empty string,
            // converts back to BetterQuality.
            if (text == FavorSpeedText)
            {
                return ValtaNix.Core.EncodingPreset.BetterSpeed;
            }
            else
            {
                return ValtaNix.Core.EncodingPreset.BetterQuality;
            }
        }

        #endregion
    }
}
