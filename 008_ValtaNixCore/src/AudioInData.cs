/*
 * Holds an audio input choice: the port, sampling rate and bitrate, which a new instance sets to
 * no port, 48 kHz and 192K. Equality is by value over those three. The == operator settles null
 * cases, and Equals(object) narrows with as and passes to the typed Equals. GetHashCode mixes the
 * same three values, so equal objects hash alike. DeepClone returns a new instance with the same
 * three values, typed as object.
 */
using System;
using Matrox.Utilities;

namespace ValtaNix.Core
{
    /// <summary>
    /// Class to hold an audio input data model
    /// </summary>
    [Serializable]
    public sealed class AudioInData : IEquatable<AudioInData>,
        IDeepCloneable
    {
        public AudioInData()
        {
            Port = AudioInPort.None;
            SamplingRate = AudioSamplingRate.At48000HZ;
            Bitrate = AudioBitrate.At192K;
        }

        //Model Properties
        public AudioInPort Port { get; set; }
        public AudioSamplingRate SamplingRate { get; set; }
        public AudioBitrate Bitrate { get; set; }

        /// <summary>
        /// "==" operator overloading - check equality
        /// </summary>
        public static bool operator ==(AudioInData left, AudioInData right)
        {
            // A null left equals only a null right. A non-null left defers to Equals, which
            // returns false for a null right.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        /// <summary>
        /// "!=" operator overloading - check not equals
        /// </summary>
        public static bool operator !=(AudioInData left, AudioInData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implement Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast yields null for a non-AudioInData argument, which the typed Equals turns
            // into false.
            return Equals(obj as AudioInData);
        }

        /// <summary>
        /// IEquatable implementation
        /// </summary>
        public bool Equals(AudioInData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (Port == other.Port) &&
                   (SamplingRate == other.SamplingRate) &&
                   (Bitrate == other.Bitrate);
        }

        /// <summary>
        /// Implement GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplying before each add makes field order count. With all three hashes 0, the
            // result is ((17 × 23) × 23) × 23 = 206839. Overflow wraps in the default unchecked
            // context.
            int hash = 17;
            hash = hash * 23 + Port.GetHashCode();
            hash = hash * 23 + SamplingRate.GetHashCode();
            hash = hash * 23 + Bitrate.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Deep clones this class
        /// </summary>
        public object DeepClone()
        {
            // Callers get object back and must cast to AudioInData.
            return new AudioInData
                       {
                           Port = Port,
                           SamplingRate = SamplingRate,
                           Bitrate = Bitrate
                       };
        }
    }
}
