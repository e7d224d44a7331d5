/*
 * Turns a device's accessibility value into localized text for WPF bindings and parses that text
 * back. Unknown values and unknown text both collapse to Lost, so Lost is the catch-all in each
 * direction.
 */
using System;
using System.Windows.Data;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(Core.DeviceAccessibility), typeof(string))]
    public class DeviceAccessibilityToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            Core.DeviceAccessibility state = (Core.DeviceAccessibility)value;

            // Values not named below display as Lost.
            switch (state)
            {
            case Core.DeviceAccessibility.FoundByUpnp:
                return deviceAccessibilityFoundByUpnpText;
            case Core.DeviceAccessibility.Accessible:
                return deviceAccessibilityAccessibleText;
            case Core.DeviceAccessibility.Lost:
                return deviceAccessibilityLostText;
            case Core.DeviceAccessibility.Removed:
                return deviceAccessibilityRemovedText;
            default:
                return deviceAccessibilityLostText;
            }

        }
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            string state = value as string;

            // Lost has no check of its own: its text reaches the final return, as any unmatched
            // text does. The checks use ordinal Equals, so their order matters only if two loaded
            // texts are equal.
            if (state.Equals(deviceAccessibilityAccessibleText))
                return Core.DeviceAccessibility.Accessible;
            if (state.Equals(deviceAccessibilityFoundByUpnpText))
                return Core.DeviceAccessibility.FoundByUpnp;
            if (state.Equals(deviceAccessibilityRemovedText))
                return Core.DeviceAccessibility.Removed;
            
            return Core.DeviceAccessibility.Lost;
        }
        /// <summary>
        /// Loaded per instance at construction, and the same fields drive both directions.
        /// </summary>
        readonly string deviceAccessibilityFoundByUpnpText = App.LoadString("DeviceAccessibilityFoundByUpnp");
        readonly string deviceAccessibilityAccessibleText = App.LoadString("DeviceAccessibilityAccessible");
        readonly string deviceAccessibilityLostText = App.LoadString("DeviceAccessibilityLost");
        readonly string deviceAccessibilityRemovedText = App.LoadString("DeviceAccessibilityRemoved");
    }
}
