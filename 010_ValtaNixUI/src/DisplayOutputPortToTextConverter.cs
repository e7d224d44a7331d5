/*
 * Turns a display output port value into localized text and back for WPF bindings, caching four
 * texts from App.LoadString in static fields when the type is initialized. None is the fallback in
 * both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    /// <summary>
    /// DisplayOutputPort is not qualified with ValtaNix.Core here, so the compiler resolves it from
    /// ValtaNix.UI or an enclosing namespace.
    /// </summary>
    [ValueConversion(typeof(DisplayOutputPort), typeof(string))]
    internal class DisplayOutputPortToTextConverter : IValueConverter
    {
        private static readonly string NoneText = App.LoadString("DisplayOutputPort.None");
        private static readonly string HdmiText = App.LoadString("DisplayOutputPort.Hdmi");
        private static readonly string VgaText = App.LoadString("DisplayOutputPort.Vga");
        private static readonly string BothText = App.LoadString("DisplayOutputPort.Both");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (DisplayOutputPort)value;

            switch (enumValue)
            {
                case DisplayOutputPort.Hdmi:
                    return HdmiText;
                case DisplayOutputPort.Vga:
                    return VgaText;
                case DisplayOutputPort.Both:
                    return BothText;
                // None shares this branch with undefined values, so an out-of-range port shows as
                // NoneText.
                default:
                    return NoneText;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // Strings matching none of the Hdmi, Vga or Both texts, NoneText included, convert
            // back to None.
            if (text == HdmiText)
            {
                return DisplayOutputPort.Hdmi;
            }
            else if (text == VgaText)
            {
                return DisplayOutputPort.Vga;
            }
            else if (text == BothText)
            {
                return DisplayOutputPort.Both;
            }
            else
            {
                return DisplayOutputPort.None;
            }
        }

        #endregion
    }
}
