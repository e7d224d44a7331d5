/*
 * Holds the address a decoder stream comes from, one instance per stream in DecoderSettingsData.
 * Two instances are equal when their addresses match by ordinal comparison, GetHashCode is built
 * from that same address, and DeepClone puts it into a new instance.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a decoder stream data model
    /// </summary>
    [Serializable]
    public sealed class DecodingStreamData : IEquatable<DecodingStreamData>,
        IDeepCloneable
    {
        public DecodingStreamData()
        {
            // A new instance starts with an empty address, not null, but the setter still accepts
            // null.
            StreamAddress = string.Empty;
        }

        //Model Properties
        public string StreamAddress { get; set; }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DecodingStreamData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(DecodingStreamData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two null addresses are equal, but null is not equal to an empty address.
            return (StreamAddress == other.StreamAddress);
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            // A null address leaves the hash at 17, so equal null-address instances share a hash.
            if (StreamAddress != null)
            {
                hash = hash * 23 + StreamAddress.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Strings are immutable, so sharing the address reference still gives an independent
            // copy.
            return new DecodingStreamData
                       {
                           StreamAddress = StreamAddress
                       };
        }
    }
}
