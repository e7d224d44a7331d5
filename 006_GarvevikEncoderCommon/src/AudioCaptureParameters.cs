/*
 * Holds the audio capture settings of an encoder, meaning input port, bitrate and sampling rate,
 * and gives them value equality. The == operator handles same-reference and null cases and
 * otherwise calls Equals, which compares all four fields; != negates ==. GetHashCode XORs the same
 * four fields, keeping it consistent with Equals. With sequential layout and one-byte packing, the
 * declaration order of the fields is their order in the unmanaged form, so changing them changes
 * that form.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Garvevik.Common;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Audio capture settings. It sits inside AudioCaptureParametersAuditEntry, so its fields, in this
    /// order, are part of that record's binary form.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class AudioCaptureParameters
    {
        private GarvevikTypes.AudioInPort port;

        private GarvevikTypes.AudioBitrate bitrate;

        private GarvevikTypes.AudioSamplingRate samplingRate;

        /// <summary>
        /// Part of equality and of the hash, so the same settings with different presence flags are
        /// neither equal nor assumed to hash alike.
        /// </summary>
        private PresentAudioCaptureParameters parametersPresents;

        /// <summary>Input port to capture audio from.</summary>
        public GarvevikTypes.AudioInPort Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>Bitrate to use.</summary>
        public GarvevikTypes.AudioBitrate Bitrate
        {
            get { return bitrate; }
            set { bitrate = value; }
        }

        /// <summary>Sampling rate to use.</summary>
        public GarvevikTypes.AudioSamplingRate SamplingRate
        {
            get { return samplingRate; }
            set { samplingRate = value; }
        }

        /// <summary>Which of the parameters above are to be applied.</summary>
        public PresentAudioCaptureParameters ParametersPresents
        {
            get { return parametersPresents; }
            set { parametersPresents = value; }
        }

        public static bool operator ==(AudioCaptureParameters value1, AudioCaptureParameters value2)
        {
            // Two nulls land here too and compare equal.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            // The object casts test for null without calling this operator recursively.
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return value1.Equals(value2);
        }

        public static bool operator !=(AudioCaptureParameters value1, AudioCaptureParameters value2)
        {
            return !(value1 == value2);
        }

        public override bool Equals(object obj)
        {
            AudioCaptureParameters other = obj as AudioCaptureParameters;
            // other != null goes through the overloaded != and ==, which settle null with
            // ReferenceEquals and object casts, so it does not come back here.
            return (other != null) &&
                   (other.Port == Port) &&
                   (other.Bitrate == Bitrate) &&
                   (other.SamplingRate == SamplingRate) &&
                   (other.ParametersPresents == ParametersPresents);
        }

        public override int GetHashCode()
        {
            // The fields are combined with XOR in any order, so the hash does not depend on which
            // field holds which value.
            return Port.GetHashCode() ^ Bitrate.GetHashCode() ^ SamplingRate.GetHashCode() ^ ParametersPresents.GetHashCode();
        }

        public override string ToString()
        {
            // InvariantCulture keeps the output independent of the machine's culture.
            return string.Format(CultureInfo.InvariantCulture, "AudioCaptureParameters port = {0}, bitrate = {1}, sampling rate = {2}, present = {3}",
                                 Port, Bitrate, SamplingRate, ParametersPresents);
        }
    }
}
