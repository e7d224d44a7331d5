/*
 * Holds the encoder's video output choices and gives them value semantics. Two instances are equal
 * when both fields match, whether compared through ==, != or either Equals overload, and equal
 * instances get equal hash codes. DeepClone returns a new instance with the same two values.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold an encoder video out data model
    /// </summary>
    [Serializable]
    public sealed class EncoderVideoOutData : IEquatable<EncoderVideoOutData>,
        IDeepCloneable
    {
        public EncoderVideoOutData()
        {
            EnableVgaOut = false;
            HdmiSignalPath = HdmiSignalPath.Pt;
        }

        //Model Properties
        public bool EnableVgaOut { get; set; }
        public HdmiSignalPath HdmiSignalPath { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// </summary>
        public static bool operator ==(EncoderVideoOutData left, EncoderVideoOutData right)
        {
            // ReferenceEquals keeps this check from re-entering the overloaded operator; null ==
            // null is true and null == instance is false.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(EncoderVideoOutData left, EncoderVideoOutData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // Any object that is not an EncoderVideoOutData becomes null through as, so it
            // compares unequal.
            return Equals(obj as EncoderVideoOutData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(EncoderVideoOutData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (EnableVgaOut == other.EnableVgaOut) &&
                   (HdmiSignalPath == other.HdmiSignalPath);
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Mixes the same two fields that Equals compares. With defaults, false hashes to 0 and
            // Pt to 0, giving 17*23+0 = 391 and then 391*23+0 = 8993.
            int hash = 17;
            hash = hash * 23 + EnableVgaOut.GetHashCode();
            hash = hash * 23 + HdmiSignalPath.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            return new EncoderVideoOutData
                       {
                           EnableVgaOut = EnableVgaOut,
                           HdmiSignalPath = HdmiSignalPath
                       };
        }
    }
}
