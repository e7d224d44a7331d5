using System.Collections.Generic;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Controls several decoders at once: starts or stops decoding, or reboots them.
    /// </summary>
    internal class UIMultiDecoderDetails
    {
        public UIMultiDecoderDetails(List<UIDecoder> decoders)
        {
            this.Decoders = decoders;
        }

        public List<UIDecoder> Decoders { get; private set; }

        /// <summary>
        /// Sends each decoder its current settings with the stream action set to Start or Stop.
        /// </summary>
        public ResultCollection SetStreamAction(StreamAction action)
        {
            var results = new ResultCollection();
            foreach (UIDecoder decoder in this.Decoders)
            {
                var settings = decoder.UiDecoderSettings.CoreDecoderSettings.DeepClone() as DecoderSettingsData;
                settings.ActionByStreamId[DecodeStreamId.Stream1] = action;
                results.AddRange(decoder.Apply(settings));
            }

            return results;
        }

        public ResultCollection Reboot()
        {
            var results = new ResultCollection();
            foreach (UIDecoder decoder in this.Decoders)
            {
                results.Add(decoder.Reboot());
            }

            return results;
        }
    }
}
