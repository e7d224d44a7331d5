/*
 * Maps each decoder state to a localized display string and back, for use by WPF data bindings.
 * Convert picks one of six texts loaded from the application's string resources. ConvertBack
 * compares incoming text against the same six texts to recover the state. Both directions read the
 * same fields, so a state survives the round trip only while the six loaded texts are all
 * distinct.
 */
using System;
using System.Windows.Data;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    [ValueConversion(typeof(Core.DecoderState), typeof(string))]
    public class DecoderStateToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            Core.DecoderState state = (Core.DecoderState)value;

            // Any value outside the six named states, such as an integer cast to the enum, shows
            // the Initializing text.
            switch (state)
            {
            case Core.DecoderState.Initializing:
                return decoderStateInitializingText;
            case Core.DecoderState.Ready:
                return decoderStateReadyText;
            case Core.DecoderState.TryConnecting:
                return decoderStateTryConnectingText;
            case Core.DecoderState.Connecting:
                return decoderStateConnectingText;
            case Core.DecoderState.Decoding:
                return decoderStateDecodingText;
            case Core.DecoderState.LocalDecoding:
                return decoderStateLocalDecodingText;
            default:
                return decoderStateInitializingText;
            }

        }
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            string state = value as string;

            // Equals is an ordinal, case-sensitive comparison, so edited or differently cased text
            // falls through to Initializing. If two resource texts are equal, the earlier check
            // wins.
            if (state.Equals(decoderStateInitializingText))
                return Core.DecoderState.Initializing;
            if (state.Equals(decoderStateReadyText))
                return Core.DecoderState.Ready;
            if (state.Equals(decoderStateTryConnectingText))
                return Core.DecoderState.TryConnecting;
            if (state.Equals(decoderStateConnectingText))
                return Core.DecoderState.Connecting;
            if (state.Equals(decoderStateDecodingText))
                return Core.DecoderState.Decoding;
            if (state.Equals(decoderStateLocalDecodingText))
                return Core.DecoderState.LocalDecoding;

            return Core.DecoderState.Initializing;
        }
        
        /// <summary>
        /// These are instance fields, so each converter instance loads its texts once when it is
        /// constructed, and Convert and ConvertBack share them.
        /// </summary>
        readonly string decoderStateInitializingText = App.LoadString("DeviceStateInitializing");
        readonly string decoderStateReadyText = App.LoadString("DeviceStateReady");
        readonly string decoderStateTryConnectingText = App.LoadString("DeviceStateTryConnecting");
        readonly string decoderStateConnectingText = App.LoadString("DeviceStateConnecting");
        readonly string decoderStateDecodingText = App.LoadString("DeviceStateDecoding");
        readonly string decoderStateLocalDecodingText = App.LoadString("DeviceStateLocalDecoding");

    }
}
