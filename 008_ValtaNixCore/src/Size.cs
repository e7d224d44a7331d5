using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a size data model
    /// </summary>
    [Serializable]
    public sealed class Size : IEquatable<Size>,
        IDeepCloneable
    {
        public Size() : this(0, 0)
        {
            // do nothing else
        }

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        //Model Properties
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(Size left, Size right)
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
        public static bool operator !=(Size left, Size right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // "size != null" goes through the overloaded operator. That ends in size.Equals(null),
            // which returns false, so the call terminates and yields true for any non-null size.
            Size size = obj as Size;
            return size != null && Equals(size);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(Size other)
        {

            // try reference equals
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

            // Order matters: 1920x1080 and 1080x1920 are unequal.
            bool eq = (Width == other.Width) && (Height == other.Height);

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Worked example for 1920x1080: 391 + 1920 = 2311, then 2311*23 + 1080 = 54233.
            int hash = 17;
            hash = hash * 23 + Width.GetHashCode();
            hash = hash * 23 + Height.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Width and Height are ints, so the copy shares nothing with this instance.
            return new Size(Width, Height);
        }

    } // END - Size class
} // END - ValtaNix.Core namespace
