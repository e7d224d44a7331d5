using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a rate control data model
    /// </summary>
    [Serializable]
    public sealed class RateControl : IEquatable<RateControl>,
        IDeepCloneable
    {
        /// <summary>
        /// Each max defaults to 1 and each min to 0, so a fresh instance has min &lt;= max for
        /// every frame type. The setters do not clamp, so values outside 0 - 51, or a min above its
        /// max, are stored as given.
        /// </summary>
        public RateControl()
        {
            QPMinI = 0;
            QPMaxI = 1;
            QPMinP = 0;
            QPMaxP = 1;
            QPMinB = 0;
            QPMaxB = 1;
            AllowFrameSkipping = false;
            AllowFillingBits = false;
        }

        //Model Properties
        /// <summary>
        /// Minimum QP value for I-Frames.  Valid range 0 - 51
        /// </summary>
        public int QPMinI { get; set; }
        /// <summary>
        /// Maximum QP value for I-Frames.  Valid range 0 - 51
        /// </summary>
        public int QPMaxI { get; set; }
        /// <summary>
        /// Minimum QP value for P-Frames.  Valid range 0 - 51
        /// </summary>
        public int QPMinP { get; set; }
        /// <summary>
        /// Maximum QP value for P-Frames.  Valid range 0 - 51
        /// </summary>
        public int QPMaxP { get; set; }
        /// <summary>
        /// Minimum QP value for B-Frames.  Valid range 0 - 51
        /// </summary>
        public int QPMinB { get; set; }
        /// <summary>
        /// Maximum QP value for B-Frames.  Valid range 0 - 51
        /// </summary>
        public int QPMaxB { get; set; }
        /// <summary>
        /// Whether or not the encoder allow frame skipping
        /// </summary>
        public bool AllowFrameSkipping { get; set; }
        /// <summary>
        /// Whether or not the encoder allow filling bits
        /// </summary>
        public bool AllowFillingBits { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(RateControl left, RateControl right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(RateControl left, RateControl right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as RateControl);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(RateControl other)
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

            // All eight fields take part. Two settings that differ only in a skip or filling flag
            // are unequal.
            bool eq = (QPMinI == other.QPMinI) && (QPMaxI == other.QPMaxI) &&
                      (QPMinP == other.QPMinP) && (QPMaxP == other.QPMaxP) &&
                      (QPMinB == other.QPMinB) && (QPMaxB == other.QPMaxB) &&
                      (AllowFrameSkipping == other.AllowFrameSkipping) &&
                      (AllowFillingBits == other.AllowFillingBits);

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Worked example with defaults: 391, 8994, 206862, 4757827, 109430021. The sixth step
            // gives 2516890484, which exceeds int.MaxValue and wraps to -1778076812.
            int hash = 17;
            hash = hash * 23 + QPMinI.GetHashCode();
            hash = hash * 23 + QPMaxI.GetHashCode();
            hash = hash * 23 + QPMinP.GetHashCode();
            hash = hash * 23 + QPMaxP.GetHashCode();
            hash = hash * 23 + QPMinB.GetHashCode();
            hash = hash * 23 + QPMaxB.GetHashCode();
            hash = hash * 23 + AllowFrameSkipping.GetHashCode();
            hash = hash * 23 + AllowFillingBits.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Every member is a value type, so a member-by-member copy is fully independent.
            return new RateControl
            {
                QPMinI = QPMinI,
                QPMaxI = QPMaxI,
                QPMinP = QPMinP,
                QPMaxP = QPMaxP,
                QPMinB = QPMinB,
                QPMaxB = QPMaxB,
                AllowFrameSkipping = AllowFrameSkipping,
                AllowFillingBits = AllowFillingBits
            };
        }
    } // END - RateControl class
} // END - ValtaNix.Core namespace
