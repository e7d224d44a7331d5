/*
 * Holds an encoder's encoding settings, covering frame size, bitrate, preset, group of pictures,
 * rate control and multicast target, and gives them value equality. The == operator returns early
 * for identical references and for a null side, then defers to Equals, which compares all nine
 * fields; != is the negation of ==. GetHashCode XORs the same nine fields, so objects that Equals
 * matches always share a hash. Nested values such as FrameSize, Gop and RateControl are compared
 * with their own types' == and hashed by their own GetHashCode. The sequential, one-byte-packed
 * layout fixes the field order and sizes in the unmanaged form, so a change to the fields changes
 * that form.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Garvevik.Common;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Encoding settings. It sits inside EncodingParametersAuditEntry, so its fields, in this order, are
    /// part of that record's binary form.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class EncodingParameters
    {
        /// <summary>
        /// UnmanagedType.Bool gives this four bytes in the unmanaged form, not one.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        private bool useCaptureSize;

        private GarvevikTypes.Size frameSize;

        private uint targetBitrate;

        private GarvevikTypes.EncodingPreset encodingPreset;

        private GarvevikTypes.GroupOfPictures gop;

        private GarvevikTypes.RateControlParam rateControl;

        private uint multicastTtl;

        private int multicastAddress;

        /// <summary>
        /// Compared in Equals, so matching settings with different presence flags are unequal.
        /// </summary>
        private PresentEncodingParameters parametersPresents;

        /// <summary>Whether the captured size is used instead of FrameSize.</summary>
        public bool UseCaptureSize
        {
            get { return useCaptureSize; }
            set { useCaptureSize = value; }
        }

        /// <summary>Desired frame size.</summary>
        public GarvevikTypes.Size FrameSize
        {
            get { return frameSize; }
            set { frameSize = value; }
        }

        /// <summary>Desired bitrate (Kbps) of the encoded stream.</summary>
        public uint TargetBitrate
        {
            get { return targetBitrate; }
            set { targetBitrate = value; }
        }

        /// <summary>Encoding preset.</summary>
        public GarvevikTypes.EncodingPreset EncodingPreset
        {
            get { return encodingPreset; }
            set { encodingPreset = value; }
        }

        /// <summary>Group of pictures.</summary>
        public GarvevikTypes.GroupOfPictures Gop
        {
            get { return gop; }
            set { gop = value; }
        }

        /// <summary>Rate control parameters.</summary>
        public GarvevikTypes.RateControlParam RateControl
        {
            get { return rateControl; }
            set { rateControl = value; }
        }

        /// <summary>Time to live of multicast packets.</summary>
        public uint MulticastTtl
        {
            get { return multicastTtl; }
            set { multicastTtl = value; }
        }

        /// <summary>IPv4 multicast address, its bytes in network order.</summary>
        public int MulticastAddress
        {
            get { return multicastAddress; }
            set { multicastAddress = value; }
        }

        /// <summary>Which of the parameters above are to be applied.</summary>
        public PresentEncodingParameters ParametersPresents
        {
            get { return parametersPresents; }
            set { parametersPresents = value; }
        }

        public static bool operator ==(EncodingParameters value1, EncodingParameters value2)
        {
            // Covers one object on both sides and both sides null.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            // The object casts make this a plain reference test instead of a call back into this
            // operator.
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return value1.Equals(value2);
        }

        public static bool operator !=(EncodingParameters value1, EncodingParameters value2)
        {
            return !(value1 == value2);
        }

        public override bool Equals(object obj)
        {
            EncodingParameters other = obj as EncodingParameters;
            // other != null uses the overloaded operators, which reach a verdict through
            // ReferenceEquals and object casts without calling Equals again.
            return (other != null) &&
                   (other.UseCaptureSize == UseCaptureSize) &&
                   (other.FrameSize == FrameSize) &&
                   (other.TargetBitrate == TargetBitrate) &&
                   (other.EncodingPreset == EncodingPreset) &&
                   (other.Gop == Gop) &&
                   (other.RateControl == RateControl) &&
                   (other.MulticastTtl == MulticastTtl) &&
                   (other.MulticastAddress == MulticastAddress) &&
                   (other.ParametersPresents == ParametersPresents);
        }

        public override int GetHashCode()
        {
            // Every field that Equals compares is XORed in, so equal objects always give equal
            // hashes.
            return UseCaptureSize.GetHashCode() ^ FrameSize.GetHashCode() ^ TargetBitrate.GetHashCode() ^ EncodingPreset.GetHashCode() ^ Gop.GetHashCode() ^ RateControl.GetHashCode() ^ MulticastTtl.GetHashCode() ^ MulticastAddress.GetHashCode() ^ ParametersPresents.GetHashCode();
        }

        public override string ToString()
        {
            // MulticastAddress prints as the signed integer it is stored as, not in dotted form.
            return string.Format(CultureInfo.InvariantCulture, "EncodingParameters use capture size = {0}, frame size = {1}, target bitrate = {2}, encoding preset = {3}, Gop = {4}, rate control = {5}, multicast ttl = {6}, multicast address = {7}, present = {8}",
                                 UseCaptureSize, FrameSize, TargetBitrate, EncodingPreset, Gop, RateControl, MulticastTtl, MulticastAddress, ParametersPresents);
        }
    }
}
