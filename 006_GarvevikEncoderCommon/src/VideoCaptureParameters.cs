/*
 * Holds one video capture request as three values: the input port, the frame-rate divisor and a
 * presence flags value. The packed sequential layout means the field order fixes the binary form.
 * Equality is by value over all three, so two requests that differ only in which parameters are
 * marked present are unequal. The == operator settles the same-reference and null cases itself and
 * passes the rest to Equals, and != negates it. GetHashCode uses the same three values, which
 * keeps equal objects on equal hashes. ToString formats the three for logs.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Garvevik.Common;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Video capture settings. It sits inside VideoCaptureParametersAuditEntry, so its fields, in this
    /// order, are part of that record's binary form.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class VideoCaptureParameters
    {
        /// <summary>
        /// Pack = 1 leaves no padding between fields, so the record's size is just the sum of the
        /// three field sizes.
        /// </summary>
        private GarvevikTypes.VideoInPort port;

        private GarvevikTypes.CaptureFpsDiv fpsDivisor;

        private PresentVideoCaptureParameters parametersPresents;

        /// <summary>Input port to capture video from.</summary>
        public GarvevikTypes.VideoInPort Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>Capture frame rate divider.</summary>
        public GarvevikTypes.CaptureFpsDiv FpsDivisor
        {
            get { return fpsDivisor; }
            set { fpsDivisor = value; }
        }

        /// <summary>Which of the parameters above are to be applied.</summary>
        public PresentVideoCaptureParameters ParametersPresents
        {
            get { return parametersPresents; }
            set { parametersPresents = value; }
        }

        public static bool operator ==(VideoCaptureParameters value1, VideoCaptureParameters value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            // The object casts keep these null checks from calling this operator again.
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return value1.Equals(value2);
        }

        public static bool operator !=(VideoCaptureParameters value1, VideoCaptureParameters value2)
        {
            return !(value1 == value2);
        }

        public override bool Equals(object obj)
        {
            VideoCaptureParameters other = obj as VideoCaptureParameters;
            // other != null goes through the overloaded operators, which end in the object-cast
            // null check, so it does not recurse.
            return (other != null) &&
                   (other.Port == Port) &&
                   (other.FpsDivisor == FpsDivisor) &&
                   (other.ParametersPresents == ParametersPresents);
        }

        public override int GetHashCode()
        {
            // XOR ignores which field a value came from, so values swapped between fields hash
            // alike; that costs only collisions, not correctness.
            return Port.GetHashCode() ^ FpsDivisor.GetHashCode() ^ ParametersPresents.GetHashCode();
        }

        public override string ToString()
        {
            // The invariant culture keeps the text the same under any thread culture.
            return string.Format(CultureInfo.InvariantCulture, "VideoCaptureParameters port = {0}, frame rate divisor = {1}, present = {2}",
                                 Port, FpsDivisor, ParametersPresents);
        }
    }
}
