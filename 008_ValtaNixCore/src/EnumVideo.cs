namespace ValtaNix.Core
{
    /// <summary>
    /// Identify where a display output takes its video mode from
    /// </summary>
    public enum DisplayModeOrigin
    {
        UseAttachedMonitorPreferredMode,
        UseVideoParameters
    }

    /// <summary>
    /// Identify how a picture is placed on a display
    /// </summary>
    public enum DisplayScaling
    {
        Center,
        Fill,
        Stretch
    }

    /// <summary>
    /// Identify by how much the captured frame rate is divided
    /// </summary>
    public enum CaptureFpsDivider
    {
        By1,
        By2,
        By3,
        By5,
        By6,
        By10,
        By15,
        By30
    }

    /// <summary>
    /// Identify the encoder's speed and quality trade-off
    /// </summary>
    public enum EncodingPreset
    {
        BetterSpeed,
        Balanced,
        BetterQuality
    }

    /// <summary>
    /// Identify where the encoded frame size comes from
    /// </summary>
    public enum FrameSizeOrigin
    {
        FromCaptureData,
        Fixed
    }

    /// <summary>
    /// Identify the path of the HDMI output signal (pass-through or encoder output)
    /// </summary>
    public enum HdmiSignalPath
    {
        Pt,
        Eo
    }
}
