namespace ValtaNix.Core
{
    /// <summary>
    /// Identify what a device is asked to do with its stream: an encoder starts with Start, a decoder with Play
    /// </summary>
    public enum StreamAction
    {
        Stop,
        Start,
        Play
    }

    /// <summary>
    /// Identify a decoder stream; StreamIdNone stands for no stream
    /// </summary>
    public enum DecodeStreamId
    {
        StreamIdNone,
        Stream1
    }

    /// <summary>
    /// Identify the state of a decoder
    /// </summary>
    public enum DecoderState
    {
        Idle,
        Initializing,
        Ready,
        Waiting,
        TryConnecting,
        Connecting,
        Decoding,
        LocalDecoding,
        Failsafe,
        Recovering,
        Error
    }

    /// <summary>
    /// Identify the state of an encoder
    /// </summary>
    public enum EncoderState
    {
        Idle,
        Initializing,
        Ready,
        AwaitingConnection,
        Encoding,
        Recording,
        Recovering
    }

    /// <summary>
    /// Identify how an encoder sends its stream
    /// </summary>
    public enum StreamingProtocol
    {
        UdpUnicast,
        UdpMulticast
    }
}
