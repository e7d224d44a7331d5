using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a proc amps data model
    /// </summary>
    [Serializable]
    public sealed class ProcampsData : IEquatable<ProcampsData>,
        IDeepCloneable
    {
        /// <summary>
        /// All four adjustments default to zero. Nothing here limits their range.
        /// </summary>
        public ProcampsData()
        {
            Brightness = Contrast = Saturation = 0;
            Hue = 0;
        }

        /// <summary>
        /// The order is brightness, contrast, saturation, hue. All are int, so a call with swapped
        /// arguments still compiles.
        /// </summary>
        public ProcampsData(int brightness, int contrast, int saturation, int hue)
        {
            Brightness = brightness;
            Contrast = contrast;
            Saturation = saturation;
            Hue = hue;
        }

        //Model Properties
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public int Saturation { get; set; }
        public int Hue { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(ProcampsData left, ProcampsData right)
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
        public static bool operator !=(ProcampsData left, ProcampsData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ProcampsData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(ProcampsData other)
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

            // Equal only when all four values match exactly. A difference in hue alone makes two
            // instances unequal.
            bool eq = (Brightness == other.Brightness) &&
                      (Contrast == other.Contrast) &&
                      (Saturation == other.Saturation) &&
                      (Hue == other.Hue);

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Worked example for all zeros: 17*23 = 391, then 8993, 206839, and finally 4757297,
            // since an int hashes to itself.
            int hash = 17;
            hash = hash * 23 + Brightness.GetHashCode();
            hash = hash * 23 + Contrast.GetHashCode();
            hash = hash * 23 + Saturation.GetHashCode();
            hash = hash * 23 + Hue.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // The clone is correct only while the constructor's parameter order matches the
            // property order passed here.
            return new ProcampsData(Brightness, Contrast, Saturation, Hue);
        }
    } // END - ProcampsData class
} // END - ValtaNix.Core namespace
