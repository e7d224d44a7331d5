/*
 * Holds capture settings: a nested audio input object, the HDMI video-in frame-rate divider, a
 * no-signal delay and whether capture stops on input signal loss. Equality is by value, and the
 * audio parts compare through AudioInData's ==. So two null AudioIn values are equal, and so are
 * separate instances with equal fields. GetHashCode leaves out a null AudioIn. DeepClone clones
 * the audio object, so a copy never shares it with the source.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold an encoder capture data model
    /// </summary>
    [Serializable]
    public sealed class CaptureData : IEquatable<CaptureData>,
        IDeepCloneable
    {
        public CaptureData()
        {
            // Each instance gets its own AudioInData, so changing one object's audio settings
            // leaves the others alone.
            AudioIn = new AudioInData();
            HdmiVideoInFpsDivider = CaptureFpsDivider.By1;
            NoSignalDelay = 0;
            StopCaptureOnInputSignalLoss = false;
        }

        //Model Properties
        public AudioInData AudioIn { get; set; }
        public CaptureFpsDivider HdmiVideoInFpsDivider { get; set; }
        public int NoSignalDelay { get; set; }
        public bool StopCaptureOnInputSignalLoss { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// </summary>
        public static bool operator ==(CaptureData left, CaptureData right)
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
        public static bool operator !=(CaptureData left, CaptureData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as CaptureData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(CaptureData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // This uses AudioInData's == operator, a value comparison that also handles null on
            // either side.
            return (AudioIn == other.AudioIn) &&
                   (HdmiVideoInFpsDivider == other.HdmiVideoInFpsDivider) &&
                   (NoSignalDelay == other.NoSignalDelay) &&
                   (StopCaptureOnInputSignalLoss == other.StopCaptureOnInputSignalLoss);
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            // A null AudioIn adds no term, so the chain goes from 17 straight to the divider. This
            // stays consistent with Equals, where two null AudioIn values are equal.
            if (AudioIn != null)
            {
                hash = hash * 23 + AudioIn.GetHashCode();
            }
            hash = hash * 23 + HdmiVideoInFpsDivider.GetHashCode();
            hash = hash * 23 + NoSignalDelay.GetHashCode();
            hash = hash * 23 + StopCaptureOnInputSignalLoss.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            return new CaptureData
                       {
                           AudioIn = AudioIn != null ? AudioIn.DeepClone() as AudioInData : null,
                           HdmiVideoInFpsDivider = HdmiVideoInFpsDivider,
                           NoSignalDelay = NoSignalDelay,
                           StopCaptureOnInputSignalLoss = StopCaptureOnInputSignalLoss
                       };
        }
    }
}
