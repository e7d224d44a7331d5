namespace ValtaNix.Core
{
    /// <summary>
    /// Identify the speed and duplex a network link is set to
    /// </summary>
    public enum NetworkLinkConfiguration
    {
        Automatic,
        FullDuplex10Mbps,
        HalfDuplex10Mbps
    }

    /// <summary>
    /// Identify the duplex mode of a network link
    /// </summary>
    public enum NetworkDuplex
    {
        Half,
        Full
    }
}
