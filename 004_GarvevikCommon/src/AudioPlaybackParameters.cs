/*
 * Holds the playback settings of one audio output port and gives them value equality. The ==
 * operator settles identity and null first and then defers to Equals, which compares every field
 * including the presence flags; != is its negation. GetHashCode folds the same fields with XOR, so
 * equal objects always hash alike. The sequential, one-byte-packed layout fixes the fields' order
 * and size in the unmanaged form, so adding, removing or reordering fields changes that form.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;


namespace Garvevik.Common
{
    /// <summary>
    /// Audio playback settings of one output port. It sits inside AudioPlaybackParametersAuditEntry,
    /// so its fields, in this order, are part of that record's binary form.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class AudioPlaybackParameters
    {
        private GarvevikTypes.AudioOutPort port;

        /// <summary>
        /// UnmanagedType.Bool marshals this as a four-byte integer rather than one byte, and that
        /// size counts in the packed layout.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        private bool enable;

        private uint volume;

        [MarshalAs(UnmanagedType.Bool)]
        private bool mute;

        /// <summary>
        /// Takes part in equality: the same settings with different presence flags compare unequal.
        /// </summary>
        private AudioPlaybackParameterPresence parametersPresents;


        public GarvevikTypes.AudioOutPort Port
        {
            get { return port; }
            set { port = value; }
        }


        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }


        public uint Volume
        {
            get { return volume; }
            set { volume = value; }
        }


        public bool Mute
        {
            get { return mute; }
            set { mute = value; }
        }


        /// <summary>
        /// Which of the settings above are to be applied.
        /// </summary>
        public AudioPlaybackParameterPresence ParametersPresents
        {
            get { return parametersPresents; }
            set { parametersPresents = value; }
        }


        public static bool operator ==(AudioPlaybackParameters value1, AudioPlaybackParameters value2)
        {
            // Also covers both sides being null, which compare equal.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            // The casts to object keep this test from calling this operator again.
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return value1.Equals(value2);
        }


        public static bool operator !=(AudioPlaybackParameters value1, AudioPlaybackParameters value2)
        {
            return !(value1 == value2);
        }


        public override bool Equals(object obj)
        {
            AudioPlaybackParameters item = obj as AudioPlaybackParameters;
            return (item != null) &&
                   (item.Port == Port) &&
                   (item.Enable == Enable) &&
                   (item.Volume == Volume) &&
                   (item.Mute == Mute) &&
                   (item.ParametersPresents == ParametersPresents);
        }


        public override int GetHashCode()
        {
            // Example: with Enable and Mute both true, each hashes to 1 and they cancel under XOR,
            // so the hash then rests on the other three fields.
            return Port.GetHashCode() ^ Enable.GetHashCode() ^ Volume.GetHashCode() ^ Mute.GetHashCode() ^ ParametersPresents.GetHashCode();
        }


        public override string ToString()
        {
            // InvariantCulture keeps the text the same whatever culture the process runs under.
            return string.Format(CultureInfo.InvariantCulture, "AudioPlaybackParameters port = {0}, enabled = {1}, volume = {2}, mute = {3}, present = {4}",
                                 Port, Enable, Volume, Mute, ParametersPresents);
        }
    }
}
