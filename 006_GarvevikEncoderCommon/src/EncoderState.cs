namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// State of the encoder, as the device reports it.
    /// </summary>
    public enum EncoderState
    {
        /// <summary>The encoder is starting up.</summary>
        Initializing = 0,
    }
}
