/*
 * Shows a network link configuration as one of three localized texts and maps a chosen text back
 * to its setting, for WPF bindings. Automatic is the fallback in both directions, so unlisted enum
 * values display as the automatic text.
 */
using System;
using System.Windows.Data;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(NetworkLinkConfiguration), typeof(string))]
    class NetworkSettingsToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            NetworkLinkConfiguration setting = (NetworkLinkConfiguration)value;

            // Only three configurations have texts, and every other value reuses the automatic
            // text.
            switch (setting)
            {
            case NetworkLinkConfiguration.Automatic:
                return AutoText;
            case NetworkLinkConfiguration.FullDuplex10Mbps:
                return FullText;
            case NetworkLinkConfiguration.HalfDuplex10Mbps:
                return HalfText;
            default:
                return AutoText;
            }

        }
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            string setting = value as string;

            // Uses string equality by value; any text other than the two fixed settings gives
            // Automatic.
            if (setting == HalfText)
                return NetworkLinkConfiguration.HalfDuplex10Mbps;
            if (setting == FullText)
                return NetworkLinkConfiguration.FullDuplex10Mbps;
            
            // The automatic text itself ends up here too, because it has no check of its own.
            return NetworkLinkConfiguration.Automatic;
        }

        /// <summary>
        /// These static fields are loaded once when the type is first used and are shared by every
        /// instance.
        /// </summary>
        static readonly string AutoText = App.LoadString("NetworkSettings.Automatic");
        static readonly string FullText = App.LoadString("NetworkSettings.At10MbpsFullDuplex");
        static readonly string HalfText = App.LoadString("NetworkSettings.At10MbpsHalfDuplex");
    }
}
