/*
 * Holds a set of IPv4 ranges. Each range is clipped against the stored ones as it is added, and
 * stored ranges are trimmed, split or deleted when a range is removed. The constructor feeds its
 * input through AddRange in order, so a partly overlapping later range is cut down to what earlier
 * ones do not cover. Both AddRange and RemoveRange change IPAddressRange objects in place through
 * ModifyRange. Stored ranges keep insertion order, which Equals depends on, and AddressList
 * expands them all into one address list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Net;
using System.Diagnostics.CodeAnalysis;
using Matrox.Utilities;

namespace ValtaNix.Service
{
    /// <summary>
    /// This class describes an organized group of IPAddressRange. This class makes possible the 
    /// add and remove of IPAddressRange avoiding duplicate or overlapped inforrmation.
    /// </summary>
    [Serializable()]
    public class IPAddressRanges
    {
        #region DataMembers

        /// <summary>
        /// List of organized and non duplicated IPAddressRange.
        /// </summary>
        private Collection<IPAddressRange> organizedRanges;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a collection of ip address from all the ranges.
        /// </summary>
        public IEnumerable<IPAddress> AddressList
        {
            get
            {
                List<IPAddress> addresslist = new List<IPAddress>();

                foreach (IPAddressRange range in organizedRanges)
                {
                    addresslist.AddRange(range.AddressList.ToList());
                }

                return addresslist;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of IPAddressRanges class.
        /// </summary>
        /// <param name="ranges">Collection of ranges to be added.</param>
        public IPAddressRanges(Collection<IPAddressRange> ranges)
        {
            // The collection must exist before AddRanges runs, because AddRange compares each
            // incoming range with it.
            organizedRanges = new Collection<IPAddressRange>();
            AddRanges(ranges);
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Method to add a range of IPAddress to the list of ranges. This method calculates
        /// the overlapping of all addresses range and add the non duplicated(all unique).
        /// </summary>
        /// <param name="range">Range of IPAddress that is going to be added.</param>

        public void AddRange(IPAddressRange range)
        {
            // Stays true unless clipping leaves nothing of the range; once false, the range is
            // dropped whatever the later stored ranges are.
            bool addRange = true;
            // Fully covered ranges are collected and removed after the loop, since removing from
            // organizedRanges inside the foreach would break its enumeration.
            Collection<IPAddressRange> containedRanges = new Collection<IPAddressRange>();
            foreach (IPAddressRange ipRange in organizedRanges)
            {
                // This is a reference comparison, so an incoming instance that is already stored
                // is not clipped against itself.
                if (range != ipRange)
                {
                    if (ipRange.IsInRange(range.FirstAddress))
                    {
                        IPAddress nextAddress = IPAddressRange.GetNextAddress(ipRange.LastAddress);
                        if (IPAddressHelper.IsGreaterOrEqual(range.LastAddress, nextAddress))
                        {
                            range.ModifyRange(nextAddress, range.LastAddress);
                        }
                        else
                        {
                            // The incoming range also ends inside this stored one, so none of it
                            // is new.
                            addRange = false;
                        }
                    }
                    else if (ipRange.IsInRange(range.LastAddress))
                    {
                        IPAddress prevAddress = IPAddressRange.GetPreviousAddress(ipRange.FirstAddress);
                        if (IPAddressHelper.IsLowerOrEqual(range.FirstAddress, prevAddress))
                        {
                            range.ModifyRange(range.FirstAddress, prevAddress);
                        }
                        else
                        {
                            addRange = false;
                        }
                    }
                    else if (range.IsInRange(ipRange.FirstAddress) && range.IsInRange(ipRange.LastAddress))
                    {
                        // The incoming range covers this stored range completely, so it takes its
                        // place below.
                        containedRanges.Add(ipRange);
                    }
                }
            }
            if (addRange)
            {
                foreach (IPAddressRange containedRange in containedRanges)
                {
                    organizedRanges.Remove(containedRange);
                }
                // The possibly clipped range is appended at the end, and the caller's own object
                // is the one stored.
                organizedRanges.Add(range);
            }
        }

        /// <summary>
        /// Remove a range of IPAddresses from the organized list of ranges.
        /// </summary>
        /// <param name="rangeToRemove">Range of IPAddreses to be removed.</param>
        public void RemoveRange(IPAddressRange rangeToRemove)
        {
            bool bFirstAddress = false;
            // These flags record whether the removal's first and last addresses have been dealt
            // with; once both are, the scan stops early.
            bool bLastAddress = false;
            Collection<IPAddressRange> eliminatedRanges = new Collection<IPAddressRange>();
            foreach (IPAddressRange range in organizedRanges)
            {
                // A stored range lying wholly inside the removal is queued for deletion; the flags
                // are set only if it shares the removal's first or last address.
                if (rangeToRemove.IsInRange(range.FirstAddress) && rangeToRemove.IsInRange(range.LastAddress))
                {
                    bFirstAddress = rangeToRemove.FirstAddress.Equals(range.FirstAddress);
                    bLastAddress = rangeToRemove.LastAddress.Equals(range.LastAddress);
                    eliminatedRanges.Add(range);
                }
                else if (!bFirstAddress)
                {
                    if (range.IsInRange(rangeToRemove.FirstAddress))
                    {
                        if (range.IsInRange(rangeToRemove.FirstAddress) && range.IsInRange(rangeToRemove.LastAddress))
                        {
                            if ((!range.FirstAddress.Equals(rangeToRemove.FirstAddress)) && (!range.LastAddress.Equals(rangeToRemove.LastAddress)))
                            {
                                IPAddress lastAddress = range.LastAddress;
                                range.ModifyRange(range.FirstAddress,
                                                  IPAddressRange.GetPreviousAddress(rangeToRemove.FirstAddress));
                                IPAddressRange newRange = new IPAddressRange(
                                                IPAddressRange.GetNextAddress(rangeToRemove.LastAddress),
                                                lastAddress);
                                // Both flags become true after this branch, so the foreach breaks
                                // before its enumerator advances past the grown collection.
                                organizedRanges.Add(newRange);
                            }
                            else if (range.FirstAddress.Equals(rangeToRemove.FirstAddress))
                            {
                                range.ModifyRange(IPAddressRange.GetNextAddress(rangeToRemove.LastAddress),
                                                  range.LastAddress);
                            }
                            else
                            {
                                // The two share an end, so only what precedes the removal is kept.
                                range.ModifyRange(range.FirstAddress,
                                                  IPAddressRange.GetPreviousAddress(rangeToRemove.FirstAddress));
                            }
                            bLastAddress = true;
                        }
                        else if (rangeToRemove.FirstAddress.Equals(range.FirstAddress))
                        {
                            range.ModifyRange(IPAddressRange.GetNextAddress(rangeToRemove.LastAddress),
                                              range.LastAddress);
                        }
                        else
                        {
                            // The removal runs past this range's end, so the range is cut to just
                            // before the removal's first address; later ranges handle the rest of
                            // the removal.
                            range.ModifyRange(range.FirstAddress,
                                              IPAddressRange.GetPreviousAddress(rangeToRemove.FirstAddress));
                        }
                        bFirstAddress = true;
                    }
                    else if (!bLastAddress && range.IsInRange(rangeToRemove.LastAddress))
                    {
                        range.ModifyRange(IPAddressRange.GetNextAddress(rangeToRemove.LastAddress),
                                          range.LastAddress);
                        bLastAddress = true;
                    }
                }
                else if (!bLastAddress)
                {
                    // Once the first boundary is handled, only a range holding the removal's last
                    // address is still trimmed.
                    if (range.IsInRange(rangeToRemove.LastAddress))
                    {
                        range.ModifyRange(IPAddressRange.GetNextAddress(rangeToRemove.LastAddress),
                                          range.LastAddress);
                        bLastAddress = true;
                    }
                }
                // The scan stops once both boundaries are handled; stored ranges not yet visited
                // are left as they are.
                if (bLastAddress)
                {
                    if (bFirstAddress)
                    {
                        break;
                    }
                }
            }
            // Deletions happen after the loop, so the foreach above never sees the collection
            // shrink.
            foreach (IPAddressRange eliminatedRange in eliminatedRanges)
            {
                organizedRanges.Remove(eliminatedRange);
            }
        }
        #endregion

        #region OverridenMethods

        /// <summary>
        /// Gets the hashcode of a organized list of Ranges.
        /// </summary>
        /// <returns>The computed hashcode.</returns>
        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (IPAddressRange range in organizedRanges)
            {
                // XOR does not depend on order, so the same ranges in any order hash alike; a
                // single-address range adds 0 because its two equal hashes cancel.
                hashCode ^= (range.FirstAddress.GetHashCode() ^ range.LastAddress.GetHashCode());
            }
            return hashCode;
        }

        /// <summary>
        /// Compares and organized list of ranges to a object parameter.
        /// </summary>
        /// <param name="obj">Object member to compare.</param>
        /// <returns>True if equals, else false.</returns>
        public override bool Equals(object obj)
        {
            bool isEqual = true;
            IPAddressRanges newRanges = obj as IPAddressRanges;
            if (newRanges != null)
            {
                // Ranges are compared position by position, so equal sets stored in different
                // orders are unequal while sharing a hash code. Two empty collections are equal;
                // null or another type gives false.
                if (organizedRanges.Count == newRanges.organizedRanges.Count)
                {
                    for (int rangePosition = 0; rangePosition < organizedRanges.Count; rangePosition++)
                    {
                        isEqual &= organizedRanges[rangePosition].Equals(newRanges.organizedRanges[rangePosition]);
                    }
                    return isEqual;
                }
            }
            return false;
        }

        #endregion

        #region PrivateMethods
   
        /// <summary>
        /// Adds a collection of ips address rang to the current list of organized ips address ranges.
        /// </summary>
        /// <param name="ranges">Collection of ips addreses ranges to be added.</param>
        private void AddRanges(Collection<IPAddressRange> ranges)
        {
            foreach (IPAddressRange range in ranges)
            {
                // Each range goes through AddRange in input order, so it may be clipped by,
                // replace or be dropped against earlier ones, and may be changed in place.
                this.AddRange(range);
            }
        }
        #endregion    
    }
}
