namespace ValtaNix.Core
{
    /// <summary>
    /// Identify the audio bitrate for anything that deals with it
    /// </summary>
    public enum AudioBitrate
    {
        /// <summary>
        /// Order is not ascending rate; stored numeric values depend on this order, so append new
        /// members at the end.
        /// </summary>
        At192K,
        At96K,
        At128K,
        At256K
    }

    /// <summary>
    /// Identify the audio sampling rate for anything that deals with it
    /// </summary>
    public enum AudioSamplingRate
    {
        /// <summary>
        /// Order is not ascending; keep member order since numeric values follow it.
        /// </summary>
        At48000HZ,
        At32000HZ,
        At44100HZ
    }

    /// <summary>
    /// Identify the audio input port for anything that deals with it
    /// </summary>
    public enum AudioInPort
    {
        None,
        Analog,
        Hdmi
    }
}
