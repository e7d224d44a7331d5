using System.Collections.ObjectModel;

namespace ValtaNix.UI
{
    /// <summary>
    /// A decoder that an encoder's RS-232 conduit can send to, known by its address.
    /// </summary>
    internal class UIRS232DecoderTarget
    {
        public UIRS232DecoderTarget(UIDecoder decoder)
        {
            this.Decoder = decoder;
        }

        public UIDecoder Decoder { get; set; }

        /// <summary>
        /// Gets the decoder's address as text, or null when it has none.
        /// </summary>
        public string Address
        {
            get { return (this.Decoder != null && this.Decoder.IPAddress != null) ? this.Decoder.IPAddress.ToString() : null; }
        }

        public override string ToString()
        {
            return this.Decoder != null ? this.Decoder.UiDecoderSettings.FriendlyName + " (" + this.Address + ")" : string.Empty;
        }
    }

    /// <summary>
    /// Observable list of the RS-232 decoder targets.
    /// </summary>
    internal class UIRS232DecoderTargetCollection : ObservableCollection<UIRS232DecoderTarget>
    {
    }
}
