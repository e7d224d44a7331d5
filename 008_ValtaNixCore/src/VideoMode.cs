using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a video mode data model
    /// </summary>
    [Serializable]
    public sealed class VideoMode : IEquatable<VideoMode>,
        IDeepCloneable
    {
        /// <summary>
        /// The default creates a fresh 0x0 Size, so FrameSize is non-null unless it is set to null
        /// later.
        /// </summary>
        public VideoMode(): this(new Size(), 0d, false)
        {
            // do nothing else
        }

        public VideoMode(Size frameSize, double frameRate, bool isInterlaced)
        {
            FrameSize = frameSize;
            FrameRate = frameRate;
            IsInterlaced = isInterlaced;
        }

        //Model Properties
        public Size FrameSize { get; set; }
        public double FrameRate { get; set; }
        public bool IsInterlaced { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(VideoMode left, VideoMode right)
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
        public static bool operator !=(VideoMode left, VideoMode right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoMode);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(VideoMode other)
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

            // FrameSize is compared by value through the Size operator, which also treats two
            // nulls as equal. FrameRate is an exact double comparison, so rates differing in the
            // last bit are unequal.
            bool eq = (FrameSize == other.FrameSize) &&
                      (FrameRate == other.FrameRate) &&
                      (IsInterlaced == other.IsInterlaced);

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            // A null FrameSize is skipped, which agrees with Equals treating two null sizes as
            // equal.
            if (FrameSize != null)
            {
                hash = hash * 23 + FrameSize.GetHashCode();
            }
            hash = hash * 23 + FrameRate.GetHashCode();
            hash = hash * 23 + IsInterlaced.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // FrameSize is cloned, so edits to the clone's size do not reach this instance. A null
            // size stays null.
            return new VideoMode(FrameSize != null ? FrameSize.DeepClone() as Size : null, FrameRate, IsInterlaced);
        }

    } // END - VideoMode class
} // END - ValtaNix.Core namespace
