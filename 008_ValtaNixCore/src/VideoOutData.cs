using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold a video out data model
    /// </summary>
    [Serializable]
    public sealed class VideoOutData : IEquatable<VideoOutData>,
        IDeepCloneable
    {
        /// <summary>
        /// Fresh nested VideoParameters and ProcampsData are built, so each instance owns its own
        /// nested objects and they start non-null.
        /// </summary>
        public VideoOutData()
        {
            Enable = false;
            ModeOrigin = DisplayModeOrigin.UseAttachedMonitorPreferredMode;
            VideoParameters = new VideoParameters();
            Procamps = new ProcampsData();
            Scaling = DisplayScaling.Center;
        }

        //Model Properties
        public bool Enable { get; set; }
        public DisplayModeOrigin ModeOrigin { get; set; }
        public VideoParameters VideoParameters { get; set; }
        public ProcampsData Procamps { get; set; }
        public DisplayScaling Scaling { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// <para>If the caller is null, return if the other object is also null.
        /// Otherwise, use Equals</para>
        /// </summary>
        public static bool operator ==(VideoOutData left, VideoOutData right)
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
        public static bool operator !=(VideoOutData left, VideoOutData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoOutData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(VideoOutData other)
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

            // VideoParameters and Procamps are compared by value through their operators, which
            // descend into VideoMode and Size. A null nested member equals only a null one.
            bool eq = (Enable == other.Enable) &&
                      (ModeOrigin == other.ModeOrigin) &&
                      (VideoParameters == other.VideoParameters) &&
                      (Procamps == other.Procamps) &&
                      (Scaling == other.Scaling);

            return eq;
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Fields are folded in a different order from Equals, which is allowed. A null nested
            // member is skipped, matching how Equals treats two nulls.
            int hash = 17;
            hash = hash * 23 + Enable.GetHashCode();
            hash = hash * 23 + ModeOrigin.GetHashCode();
            hash = hash * 23 + Scaling.GetHashCode();
            if (VideoParameters != null)
            {
                hash = hash * 23 + VideoParameters.GetHashCode();
            }
            if (Procamps != null)
            {
                hash = hash * 23 + Procamps.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Nested objects are cloned, not shared, so changing the clone's timings or
            // adjustments leaves this instance untouched. The enums and bool are copied by value.
            return new VideoOutData
                       {
                           Enable = Enable,
                           ModeOrigin = ModeOrigin,
                           VideoParameters = VideoParameters != null ? VideoParameters.DeepClone() as VideoParameters : null,
                           Procamps = Procamps != null ? Procamps.DeepClone() as ProcampsData : null,
                           Scaling = Scaling
                       };
        }
    } // END - VideoOutData class
} // END - ValtaNix.Core namespace
