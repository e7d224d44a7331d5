/*
 * Audit record pairing a video output port with an enabled flag, both kept in sequential layout.
 * BinarySize measures the marshalled form once, RecreateObjectFromBinary rebuilds an entry from
 * such bytes, and equality, hashing and the text form all depend on both fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using Matrox.Utilities;

namespace Garvevik.Common
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public class VideoOutputAuditEntry
    {
        /// <summary>
        /// Stays -1 until the first BinarySize read; the marshalled size depends on how the port
        /// enum and the bool marshal, so it is measured rather than hard-coded.
        /// </summary>
        static private int binarySize = -1;
        
        public const int Id = 11;

        #region Constructor.
        /// <summary>
        /// Leaves the port at its enum's zero value and Enabled false.
        /// </summary>
        public VideoOutputAuditEntry()
        {
        }

        public VideoOutputAuditEntry(GarvevikTypes.VideoOutPort videoOutput, bool enabled)
        {
            VideoOutput = videoOutput;
            Enabled = enabled;
        }
        #endregion

        #region Private members
		GarvevikTypes.VideoOutPort videoOutput;

		/// <summary>
		/// A bool field marshals by default as a four-byte value, not one byte.
		/// </summary>
		bool enabled;
        #endregion

        #region Properties

        static public int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(VideoOutputAuditEntry));
                }
                return binarySize;
            }
        }

        public GarvevikTypes.VideoOutPort VideoOutput
        {
            get { return videoOutput; }
            set { videoOutput = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        #endregion

        #region IAuditEntry Members

        static public object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<VideoOutputAuditEntry>(data);
        }

        public static bool operator ==(VideoOutputAuditEntry value1, VideoOutputAuditEntry value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return (value1.Equals(value2));
        }

        public static bool operator !=(VideoOutputAuditEntry value1, VideoOutputAuditEntry value2)
        {
            return !(value1 == value2);
        }
      
        public override string ToString()
        {
            // For an enabled port this reads 'Event id = 11, enabled = True, video output = '
            // followed by the port's enum text.
            return string.Format(CultureInfo.InvariantCulture,
                "Event id = {0}, enabled = {1}, video output = {2}",
                Id,
                Enabled,
                VideoOutput);
        }

        public override bool Equals(Object obj)
        {
            VideoOutputAuditEntry entry = obj as VideoOutputAuditEntry;
            return ((entry != null) && 
                    entry.VideoOutput.Equals(VideoOutput) &&
                    entry.Enabled.Equals(Enabled));
        }
        public override int GetHashCode()
        {
            // Equal entries match in both fields, so they share this hash.
            return(Id.GetHashCode() ^
                     VideoOutput.GetHashCode() ^
                     Enabled.GetHashCode());
        }
        #endregion
    }
}
