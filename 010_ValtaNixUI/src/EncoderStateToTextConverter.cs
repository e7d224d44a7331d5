/*
 * Converts an encoder state to a localized label for WPF bindings and back again. Initializing is
 * the fallback for unrecognized values and text. The Initializing and Ready labels come from the
 * same resource keys the decoder converter uses, so both show the same wording for those states.
 */
using System;
using System.Text;
using System.Windows.Data;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(Core.EncoderState), typeof(string))]
    public class EncoderStateToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            Core.EncoderState state = (Core.EncoderState)value;

            // Enum values not listed here fall to the Initializing text.
            switch (state)
            {
            case Core.EncoderState.Initializing:
                return encoderStateInitializingText;
            case Core.EncoderState.Ready:
                return encoderStateReadyText;
            case Core.EncoderState.AwaitingConnection:
                return encoderStateAwaitingConnectionText;
            case Core.EncoderState.Encoding:
                return encoderStateEncodingText;
            case Core.EncoderState.Recording:
                return encoderStateRecordingText;
            default:
                return encoderStateInitializingText;
            }

        }
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            string state = value as string;

            // Each check is an ordinal, case-sensitive Equals against a loaded label. For example,
            // the Recording label returns Recording, while text matching none of the five labels
            // returns Initializing.
            if (state.Equals(encoderStateInitializingText))
                return Core.EncoderState.Initializing;
            if (state.Equals(encoderStateReadyText))
                return Core.EncoderState.Ready;
            if (state.Equals(encoderStateAwaitingConnectionText))
                return Core.EncoderState.AwaitingConnection;
            if (state.Equals(encoderStateEncodingText))
                return Core.EncoderState.Encoding;
            if (state.Equals(encoderStateRecordingText))
                return Core.EncoderState.Recording;

            return Core.EncoderState.Initializing;
        }
        
        /// <summary>
        /// Two of these keys are shared with the decoder state texts, and the other three are used
        /// only here.
        /// </summary>
        readonly string encoderStateInitializingText = App.LoadString("DeviceStateInitializing");
        readonly string encoderStateReadyText = App.LoadString("DeviceStateReady");
        readonly string encoderStateAwaitingConnectionText = App.LoadString("DeviceStateAwaitingConnection");
        readonly string encoderStateEncodingText = App.LoadString("DeviceStateEncoding");
        readonly string encoderStateRecordingText = App.LoadString("DeviceStateRecording");

    }
}
