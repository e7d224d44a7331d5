/*
 * Numbers the offered UDP streaming modes: unicast as 1, multicast as 2.
 */
namespace ValtaNix.UI
{
    enum SupportedStreamingProtocols
    {
        UdpUnicast = 1,
        UdpMulticast = 2
    }
}
