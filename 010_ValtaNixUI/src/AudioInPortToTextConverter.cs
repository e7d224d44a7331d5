/*
 * Converts the core audio input port enum to localized text and back for WPF bindings, with the
 * three texts loaded once into static fields when the type is initialized. Hdmi is the fallback in
 * both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(ValtaNix.Core.AudioInPort), typeof(string))]
    internal class AudioInPortToTextConverter : IValueConverter
    {
        private static readonly string HdmiText = App.LoadString("AudioInPort.Hdmi");
        private static readonly string AnalogText = App.LoadString("AudioInPort.Analog");
        private static readonly string NoneText = App.LoadString("AudioInPort.None");

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var enumValue = (ValtaNix.Core.AudioInPort)value;

            switch (enumValue)
            {
                case ValtaNix.Core.AudioInPort.None:
                    return NoneText;
                case ValtaNix.Core.AudioInPort.Analog:
                    return AnalogText;
                // Hdmi has no case of its own, so it and any undefined enum value both land here
                // and show HdmiText.
                default:
                    return HdmiText;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var text = value as string;
            // HdmiText itself is never compared; it and any string that matches neither the Analog
            // nor the None text, including an empty one, yield Hdmi.
            if (text == AnalogText)
            {
                return ValtaNix.Core.AudioInPort.Analog;
            }
            else if (text == NoneText)
            {
                return ValtaNix.Core.AudioInPort.None;
            }
            else
            {
                return ValtaNix.Core.AudioInPort.Hdmi;
            }
        }

        #endregion
    }
}
