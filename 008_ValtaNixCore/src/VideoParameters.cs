/*
 * Holds the timing description of a video signal: a VideoMode with frame size, rate and
 * interlacing, plus pixel clock and horizontal and vertical porch and sync values. Equality and
 * hashing cover the mode and all seven integers, with the mode compared through VideoMode's own ==
 * operator so its nested Size is compared by value. DeepClone copies the mode and its Size, so the
 * clone shares no mutable object with the source. VideoOutData holds one of these and relies on
 * the same equality and cloning.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a video parameters data model
    /// </summary>
    [Serializable]
    public sealed class VideoParameters : IEquatable<VideoParameters>,
        IDeepCloneable
    {
        public VideoParameters()
        {
            // A default mode has a 0x0 Size, frame rate 0 and is progressive, so two default-built
            // instances compare equal.
            Mode = new VideoMode();

            PixelClock = 0;
            HorizontalFrontPorch = 0;
            HorizontalBackPorch = 0;
            HorizontalSync = 0;
            VerticalFrontPorch = 0;
            VerticalBackPorch = 0;
            VerticalSync = 0;
        }

        //Model Properties
        public VideoMode Mode { get; set; }
        public int PixelClock { get; set; }
        public int HorizontalFrontPorch { get; set; }
        public int HorizontalBackPorch { get; set; }
        public int HorizontalSync { get; set; }
        public int VerticalFrontPorch { get; set; }
        public int VerticalBackPorch { get; set; }
        public int VerticalSync { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(VideoParameters left, VideoParameters right)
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
        public static bool operator !=(VideoParameters left, VideoParameters right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoParameters);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(VideoParameters other)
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

            // Mode goes through VideoMode's ==, so two null modes match, a null and a non-null
            // mode do not, and otherwise FrameSize, FrameRate and IsInterlaced are compared; the
            // frame rate is a double compared exactly, so 59.94 and a computed 59.94000001 count
            // as different.
            bool eq = (Mode == other.Mode) &&
                      (PixelClock == other.PixelClock) &&
                      (HorizontalFrontPorch == other.HorizontalFrontPorch) &&
                      (HorizontalBackPorch == other.HorizontalBackPorch) &&
                      (HorizontalSync == other.HorizontalSync) &&
                      (VerticalFrontPorch == other.VerticalFrontPorch) &&
                      (VerticalBackPorch == other.VerticalBackPorch) &&
                      (VerticalSync == other.VerticalSync);

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            // A null mode is skipped rather than dereferenced, so hashing still works after Mode
            // is set to null, in line with Equals treating two null modes as equal.
            if (Mode != null)
            {
                hash = hash * 23 + Mode.GetHashCode();
            }
            hash = hash * 23 + PixelClock.GetHashCode();
            hash = hash * 23 + HorizontalFrontPorch.GetHashCode();
            hash = hash * 23 + HorizontalBackPorch.GetHashCode();
            hash = hash * 23 + HorizontalSync.GetHashCode();
            hash = hash * 23 + VerticalFrontPorch.GetHashCode();
            hash = hash * 23 + VerticalBackPorch.GetHashCode();
            hash = hash * 23 + VerticalSync.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Mode is cloned rather than shared, and VideoMode.DeepClone in turn clones its Size,
            // so later changing the clone's frame size leaves this instance untouched; a null Mode
            // stays null in the clone.
            return new VideoParameters
                       {
                           Mode = Mode != null ? Mode.DeepClone() as VideoMode : null,
                           PixelClock = PixelClock,
                           HorizontalFrontPorch = HorizontalFrontPorch,
                           HorizontalBackPorch = HorizontalBackPorch,
                           HorizontalSync = HorizontalSync,
                           VerticalFrontPorch = VerticalFrontPorch,
                           VerticalBackPorch = VerticalBackPorch,
                           VerticalSync = VerticalSync
                       };
        }

    } // END - VideoParameters class
} // END - ValtaNix.Core namespace
