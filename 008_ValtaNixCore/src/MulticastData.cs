using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a multicast data model
    /// </summary>
    [Serializable]
    public sealed class MulticastData : IEquatable<MulticastData>,
        IDeepCloneable
    {
        /// <summary>
        /// Defaults leave the instance failing IsValid until an address is set. A TTL of zero is
        /// kept as given.
        /// </summary>
        public MulticastData()
        {
            MulticastIPAddress = string.Empty;
            MulticastTimeToLive = 0;
        }

        //Model Properties
        public string MulticastIPAddress { get; set; }
        public int MulticastTimeToLive { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(MulticastData left, MulticastData right)
        {
            // Checking left for null here lets left.Equals run without a null receiver, and makes
            // two nulls compare equal.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(MulticastData left, MulticastData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // An object of any other type becomes null through the cast and so compares unequal.
            return Equals(obj as MulticastData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(MulticastData other)
        {

            // try reference Equals
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // check on the types
            if (GetType() != other.GetType())
            {
                return false;
            }

            // String == is ordinal and case-sensitive, so the address text must match exactly. A
            // null address equals only another null address.
            bool eq = (MulticastIPAddress == other.MulticastIPAddress) &&
                      (MulticastTimeToLive == other.MulticastTimeToLive);

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            // A null address is skipped, not hashed, which agrees with Equals treating two nulls
            // as equal.
            if (MulticastIPAddress != null)
            {
                hash = hash * 23 + MulticastIPAddress.GetHashCode();
            }

            hash = hash * 23 + MulticastTimeToLive.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Implement IsValid
        /// </summary>
        public bool IsValid()
        {
            // Checks only that some non-blank address text exists. The TTL and the address format
            // are not checked.
            return !string.IsNullOrWhiteSpace(MulticastIPAddress);
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Strings are immutable, so copying the references gives an independent clone.
            return new MulticastData
                       {
                           MulticastIPAddress = MulticastIPAddress,
                           MulticastTimeToLive = MulticastTimeToLive
                       };
        }
    } // END - MulticastData class
} // END - ValtaNix.Core namespace
