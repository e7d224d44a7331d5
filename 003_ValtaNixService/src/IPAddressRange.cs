using System;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics.CodeAnalysis;
using Matrox.Utilities;

namespace ValtaNix.Service
{
    /// <summary>
    /// This method describes a range of ipa addresses (IPAddressRange).
    /// </summary>
    [Serializable()]
    public class IPAddressRange
    {
        #region Properties

        /// <summary>
        /// This method gets the first address of this range.
        /// </summary>
        public IPAddress FirstAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// This method gets the last address of this range.
        /// </summary>
        public IPAddress LastAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a list of all addresses represented by this IPRange
        /// </summary>
        public IEnumerable<IPAddress> AddressList
        {
            get
            {
                IPAddress localAddress = FirstAddress;
                while (IsInRange(localAddress))
                {
                    yield return localAddress;
                    localAddress = GetNextAddress(localAddress);
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of an IPAddressRange.
        /// </summary>
        /// <param name="first">The first address of the range.</param>
        /// <param name="last">The last address of the range.</param>
        public IPAddressRange(IPAddress first, IPAddress last)
        {

            // Both ends must be IPv4 because the step and compare helpers work on four bytes.
            if (!IPAddressHelper.IsIPv4Address(first) || !IPAddressHelper.IsIPv4Address(last))
            {
                throw new ArgumentException("IPAddress must be an object instance in the IPV4 format!");
            }

            if (IPAddressHelper.IsGreaterOrEqual(last, first))
            {
                // Validation is done up front so that ModifyRange, which ignores non-IPv4 input,
                // always sets both ends here.
                ModifyRange(first, last);
            }
            else
            {
                throw new ArgumentException("Last address must be higher or equal than the first address!");
            }
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Gets the next address of the ip address parameter.
        /// </summary>
        /// <param name="address">The ip address parameter.</param>
        /// <returns>The next address.</returns>
        public static IPAddress GetNextAddress(IPAddress address)
        {
            if (!IPAddressHelper.IsIPv4Address(address))
            {
                throw new ArgumentException("IPAddress must be an object instance in the IPV4 format!");
            }
            // The top address has no successor; incrementing it would wrap all four bytes to zero.
            if (address.ToString().Equals("255.255.255.255"))
            {
                throw new ArgumentException("Cannot get the next Address of 255.255.255.255!");
            }

            byte[] addressValue = address.GetAddressBytes();
            for (int x = 3; x >= 0; x--)
            {
                addressValue[x]++;
                if (addressValue[x] != 0)
                    break;
            }

            return new IPAddress(addressValue);
        }

        /// <summary>
        /// Gets the previous address of the ip address parameter.
        /// </summary>
        /// <param name="address">The ip address parameter.</param>
        /// <returns>The previous address.</returns>
        public static IPAddress GetPreviousAddress(IPAddress address)
        {
            if (!IPAddressHelper.IsIPv4Address(address))
            {
                throw new ArgumentException("IP Address must be in the IPV4 format!");
            }
            // The lowest address has no predecessor; it is rejected before the byte loop.
            if (address.ToString().Equals("0.0.0.0"))
            {
                throw new ArgumentException("Cannot get the previous Address of 0.0.0.0!");
            }

            byte[] addressValue = address.GetAddressBytes();
            for (int x = 3; x >= 0; x--)
            {
                addressValue[x]--;
                if (addressValue[x] != 255)
                    break;
            }

            return new IPAddress(addressValue);
        }

        /// <summary>
        /// Modify an IP address range.
        /// </summary>
        /// <param name="newFirstAddress">First address of the range.</param>
        /// <param name="newLastAddress">Last address of the range.</param>
        public void ModifyRange(IPAddress newFirstAddress, IPAddress newLastAddress)
        {
            // Non-IPv4 input leaves the range unchanged and raises no error.
            if (IPAddressHelper.IsIPv4Address(newFirstAddress) && IPAddressHelper.IsIPv4Address(newLastAddress))
            {

                if (IPAddressHelper.IsGreaterOrEqual(newLastAddress, newFirstAddress))
                {
                    FirstAddress = newFirstAddress;
                    LastAddress = newLastAddress;
                }
                else
                {
                    throw new ArgumentException("newLastAddress must be higher or equal to the newFirstAddress parameter!");
                }
            }
        }

        /// <summary>
        /// Check if an ip address parameter is in the range.
        /// </summary>
        /// <param name="address">The ip address parameter.</param>
        /// <returns>True if the parameter is in the range, else false.</returns>
        public bool IsInRange(IPAddress address)
        {
            if (!IPAddressHelper.IsIPv4Address(address))
            {
                throw new ArgumentException("IPAddress must be an object instance in the IPV4 format!");
            }

            // Both ends are inclusive.
            return (IPAddressHelper.IsGreaterOrEqual(LastAddress, address) &&
                    IPAddressHelper.IsLowerOrEqual(FirstAddress, address));
        }

        #endregion
        #region OverridenMethods

        /// <summary>
        /// This method overrides the default equals method of the IPAddressRange class.
        /// </summary>
        /// <param name="obj">Object member to compare with.</param>
        /// <returns>True if both objects are the same.</returns>
        public override bool Equals(object obj)
        {
            IPAddressRange rangeToCompare = obj as IPAddressRange;

            // Two ranges are equal when both ends hold the same address value, even if the objects
            // differ.
            if ((rangeToCompare != null) && (FirstAddress.Equals(rangeToCompare.FirstAddress)) &&
                (LastAddress.Equals(rangeToCompare.LastAddress)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method overrides the default GetHashCode.
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            // XOR of the two end hashes; ranges with swapped ends would hash alike, but the
            // constructor does not allow swapped ends.
            return (FirstAddress.GetHashCode() ^ LastAddress.GetHashCode());
        }
        #endregion
    }
}
