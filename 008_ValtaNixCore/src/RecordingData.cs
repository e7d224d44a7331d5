/*
 * Holds an encoder's recording choices, including an optional delayed start, with value equality
 * and deep copy. Equality checks every field, compares strings by content, and compares the
 * delayed start by its DateTime value. GetHashCode mixes the same fields and skips null ones, so
 * equal objects hash alike. DeepClone builds a new SystemTime, so the copy does not share it.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold an encoder recording data model; durations are in seconds
    /// </summary>
    [Serializable]
    public sealed class RecordingData : IEquatable<RecordingData>,
        IDeepCloneable
    {
        public RecordingData()
        {
            Enable = false;
            // Strings start empty rather than null and numbers start at 0; DelayedStartTime is not
            // set here and so starts null.
            Path = string.Empty;
            BaseName = string.Empty;
            MaxFileDuration = 0;
            IsDelayed = false;
            DelayedDuration = 0;
        }

        //Model Properties
        public bool Enable { get; set; }
        public string Path { get; set; }
        public string BaseName { get; set; }
        public int MaxFileDuration { get; set; }
        public bool IsDelayed { get; set; }
        public int DelayedDuration { get; set; }
        public SystemTime DelayedStartTime { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// </summary>
        public static bool operator ==(RecordingData left, RecordingData right)
        {
            // ReferenceEquals keeps this check from re-entering the operator; null equals only
            // null.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(RecordingData left, RecordingData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // A non-RecordingData argument becomes null through as and compares unequal.
            return Equals(obj as RecordingData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(RecordingData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two null start times count as equal and a single null is unequal; otherwise the
            // DateTime values decide. For example, two distinct SystemTime objects built from the
            // same DateTime are equal here.
            return (Enable == other.Enable) &&
                   (Path == other.Path) &&
                   (BaseName == other.BaseName) &&
                   (MaxFileDuration == other.MaxFileDuration) &&
                   (IsDelayed == other.IsDelayed) &&
                   (DelayedDuration == other.DelayedDuration) &&
                   ((DelayedStartTime == null) ? (other.DelayedStartTime == null) : (other.DelayedStartTime != null && DelayedStartTime.DateTime == other.DelayedStartTime.DateTime));
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + Enable.GetHashCode();
            // A null string adds no term, while an empty string still adds its hash; this matches
            // Equals, which also tells null from empty.
            if (Path != null)
            {
                hash = hash * 23 + Path.GetHashCode();
            }
            if (BaseName != null)
            {
                hash = hash * 23 + BaseName.GetHashCode();
            }
            hash = hash * 23 + MaxFileDuration.GetHashCode();
            hash = hash * 23 + IsDelayed.GetHashCode();
            hash = hash * 23 + DelayedDuration.GetHashCode();
            if (DelayedStartTime != null)
            {
                hash = hash * 23 + DelayedStartTime.DateTime.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Path and BaseName are shared, which is harmless for immutable strings. The start
            // time is rebuilt from its DateTime, so a later change to one object's SystemTime
            // cannot reach the other.
            return new RecordingData
                       {
                           Enable = Enable,
                           Path = Path,
                           BaseName = BaseName,
                           MaxFileDuration = MaxFileDuration,
                           IsDelayed = IsDelayed,
                           DelayedDuration = DelayedDuration,
                           DelayedStartTime = DelayedStartTime != null ? new SystemTime(DelayedStartTime.DateTime) : null
                       };
        }
    }
}
