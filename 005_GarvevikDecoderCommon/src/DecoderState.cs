namespace Garvevik.Decoder.Common
{
    /// <summary>
    /// State of the decoding session, as the device reports it.
    /// </summary>
    public enum DecoderState
    {
        /// <summary>The decoder is starting up.</summary>
        Initializing = 0,
    }
}
