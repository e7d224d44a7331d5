/*
 * Holds the encoder's encoding choices with value equality and deep copy. The constructor gives
 * each nested part its own fresh instance. Equals, GetHashCode and DeepClone each accept a null
 * nested part rather than failing on it. As a result, objects whose parts were set to null can
 * still be compared, hashed and copied, and a null stays null through a copy.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold an encoder encoding data model
    /// </summary>
    [Serializable]
    public sealed class EncodingData : IEquatable<EncodingData>,
        IDeepCloneable
    {
        public EncodingData()
        {
            Preset = EncodingPreset.Balanced;
            FrameSizeOrigin = FrameSizeOrigin.FromCaptureData;
            // Each new object gets its own FrameSize, Gop and RateControl, so editing one object's
            // parts cannot change another's.
            FrameSize = new Size();
            Gop = new GroupOfPictures();
            RateControl = new RateControl();
            TargetBitrate = 0;
        }

        //Model Properties
        public EncodingPreset Preset { get; set; }
        public FrameSizeOrigin FrameSizeOrigin { get; set; }
        public Size FrameSize { get; set; }
        public GroupOfPictures Gop { get; set; }
        public RateControl RateControl { get; set; }
        public int TargetBitrate { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// </summary>
        public static bool operator ==(EncodingData left, EncodingData right)
        {
            // ReferenceEquals keeps this check from re-entering the overloaded ==; null equals
            // only null.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(EncodingData left, EncodingData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // Any object that is not an EncodingData becomes null through as and compares unequal.
            return Equals(obj as EncodingData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(EncodingData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The nested parts are compared with ==, so their outcome is whatever == means for
            // Size, GroupOfPictures and RateControl.
            return (Preset == other.Preset) &&
                   (FrameSizeOrigin == other.FrameSizeOrigin) &&
                   (FrameSize == other.FrameSize) &&
                   (Gop == other.Gop) &&
                   (RateControl == other.RateControl) &&
                   (TargetBitrate == other.TargetBitrate);
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // With defaults, Balanced (1) and FromCaptureData (0) give 17*23+1 = 392 and then
            // 392*23+0 = 9016, before the nested parts and the bitrate are mixed in.
            int hash = 17;
            hash = hash * 23 + Preset.GetHashCode();
            hash = hash * 23 + FrameSizeOrigin.GetHashCode();
            // A null part adds no term instead of throwing, so equal objects with the same null
            // parts still hash alike.
            if (FrameSize != null)
            {
                hash = hash * 23 + FrameSize.GetHashCode();
            }
            if (Gop != null)
            {
                hash = hash * 23 + Gop.GetHashCode();
            }
            if (RateControl != null)
            {
                hash = hash * 23 + RateControl.GetHashCode();
            }
            hash = hash * 23 + TargetBitrate.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Nested parts are cloned through their own DeepClone and cast with as, so a null part
            // stays null and a clone of any other type also becomes null.
            return new EncodingData
                       {
                           Preset = Preset,
                           FrameSizeOrigin = FrameSizeOrigin,
                           FrameSize = FrameSize != null ? FrameSize.DeepClone() as Size : null,
                           Gop = Gop != null ? Gop.DeepClone() as GroupOfPictures : null,
                           RateControl = RateControl != null ? RateControl.DeepClone() as RateControl : null,
                           TargetBitrate = TargetBitrate
                       };
        }
    }
}
