/*
 * Holds one network adapter's settings as a serializable value object with value equality, hashing
 * and deep copying. Equality always compares adapter name, DNS name, MAC address, the DHCP flag
 * and the link configuration, and compares the IPv4 and IPv6 static settings only when DHCP is
 * off; GetHashCode follows the same split so equal instances hash alike. The == and != operators
 * route through Equals, and DeepClone copies every property, including the static addresses that
 * equality may ignore.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a network adapter configuration data model
    /// </summary>
    [Serializable]
    public sealed class NetworkConfigData : IEquatable<NetworkConfigData>,
        IDeepCloneable
    {
        /// <summary>
        /// A new instance starts with DHCP on and automatic link configuration, so two freshly
        /// built objects stay equal even if only their static addresses are then changed, until
        /// UseDhcp is turned off.
        /// </summary>
        public NetworkConfigData()
        {
            // initialize all the string types to empty - Linq expressions will assume empty not null for those items
            AdapterName = string.Empty;
            DnsName = string.Empty;
            MacAddress = string.Empty;
            UseDhcp = true;
            Ipv4Address = string.Empty;
            Ipv4BroadcastAddress = string.Empty;
            Ipv4Gateway = string.Empty;
            Ipv4NetMask = string.Empty;
            Ipv4Metric = 0;
            Ipv6Address = string.Empty;
            Ipv6NetMask = string.Empty;
            Ipv6Gateway = string.Empty;
            NetworkLinkConfiguration = NetworkLinkConfiguration.Automatic;
        }

        //Model Properties
        public string AdapterName { get; set; }
        public string DnsName { get; set; }
        public string MacAddress { get; set; }
        public bool UseDhcp { get; set; }
        public string Ipv4Address { get; set; }
        public string Ipv4BroadcastAddress { get; set; }
        public string Ipv4Gateway { get; set; }
        public string Ipv4NetMask { get; set; }
        public int Ipv4Metric { get; set; }
        public string Ipv6Address { get; set; }
        public string Ipv6NetMask { get; set; }
        public string Ipv6Gateway { get; set; }
        public NetworkLinkConfiguration NetworkLinkConfiguration { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(NetworkConfigData left, NetworkConfigData right)
        {
            // Two null operands are equal, and a null left with a non-null right is not; a
            // non-null left goes to Equals, which returns false for a null right.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(NetworkConfigData left, NetworkConfigData right)
        {
            // Negating == keeps both operators in agreement, including for null operands.
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast turns null or an object of another type into null, which the typed
            // Equals then reports as not equal.
            return Equals(obj as NetworkConfigData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(NetworkConfigData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // UseDhcp is among these always-compared fields, so both sides share the same mode
            // when the next branch runs, and testing only this instance's flag gives the same
            // answer from either side.
            bool eq = (AdapterName == other.AdapterName) &&
                      (DnsName == other.DnsName) &&
                      (MacAddress == other.MacAddress) &&
                      (UseDhcp == other.UseDhcp) &&
                      (NetworkLinkConfiguration == other.NetworkLinkConfiguration);

            // if we don't use DHCP, we have to check againt the other variables
            if (eq && !UseDhcp)
            {
                // Example: two adapters with the same name, DNS name, MAC and link mode and
                // UseDhcp true but different Ipv4Address values are equal; with UseDhcp false on
                // both, the differing addresses make them unequal.
                eq = (Ipv4Address == other.Ipv4Address) &&
                     (Ipv4BroadcastAddress == other.Ipv4BroadcastAddress) &&
                     (Ipv4Gateway == other.Ipv4Gateway) &&
                     (Ipv4NetMask == other.Ipv4NetMask) &&
                     (Ipv4Metric == other.Ipv4Metric) &&
                     (Ipv6Address == other.Ipv6Address) &&
                     (Ipv6NetMask == other.Ipv6NetMask) &&
                     (Ipv6Gateway == other.Ipv6Gateway);
            }

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Each field is folded in as hash * 23 + field hash, starting from 17; the int
            // arithmetic may overflow, which wraps silently in C#'s default unchecked context.
            // Null strings are skipped, while an empty string still contributes its own hash.
            int hash = 17;
            if (AdapterName != null)
            {
                hash = hash * 23 + AdapterName.GetHashCode();
            }
            if (DnsName != null)
            {
                hash = hash * 23 + DnsName.GetHashCode();
            }
            if (MacAddress != null)
            {
                hash = hash * 23 + MacAddress.GetHashCode();
            }

            hash = hash * 23 + UseDhcp.GetHashCode();

            // the static addresses only take part in equality when DHCP is off
            if (!UseDhcp)
            {
                if (Ipv4Address != null)
                {
                    hash = hash * 23 + Ipv4Address.GetHashCode();
                }
                if (Ipv4BroadcastAddress != null)
                {
                    hash = hash * 23 + Ipv4BroadcastAddress.GetHashCode();
                }
                if (Ipv4Gateway != null)
                {
                    hash = hash * 23 + Ipv4Gateway.GetHashCode();
                }
                if (Ipv4NetMask != null)
                {
                    hash = hash * 23 + Ipv4NetMask.GetHashCode();
                }

                hash = hash * 23 + Ipv4Metric.GetHashCode();
                if (Ipv6Address != null)
                {
                    hash = hash * 23 + Ipv6Address.GetHashCode();
                }
                if (Ipv6NetMask != null)
                {
                    hash = hash * 23 + Ipv6NetMask.GetHashCode();
                }
                if (Ipv6Gateway != null)
                {
                    hash = hash * 23 + Ipv6Gateway.GetHashCode();
                }
            }

            // The link configuration is hashed in both modes, matching its place among the fields
            // Equals always compares.
            hash = hash * 23 + NetworkLinkConfiguration.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Static addresses are copied even while DHCP is on, so a clone keeps values that
            // equality ignores and they take effect if UseDhcp is later turned off. Strings are
            // immutable, so sharing their references means later changes to this instance's
            // properties do not reach the clone.
            return new NetworkConfigData
                       {
                           AdapterName = AdapterName,
                           DnsName = DnsName,
                           MacAddress = MacAddress,
                           UseDhcp = UseDhcp,
                           Ipv4Address = Ipv4Address,
                           Ipv4BroadcastAddress = Ipv4BroadcastAddress,
                           Ipv4Gateway = Ipv4Gateway,
                           Ipv4NetMask = Ipv4NetMask,
                           Ipv4Metric = Ipv4Metric,
                           Ipv6Address = Ipv6Address,
                           Ipv6NetMask = Ipv6NetMask,
                           Ipv6Gateway = Ipv6Gateway,
                           NetworkLinkConfiguration = NetworkLinkConfiguration
                       };
        }

    } // END - NetworkConfigData class
} // END - ValtaNix.Core namespace
