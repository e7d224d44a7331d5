/*
 * Audit record of a media file event, pairing a FileState with the file name held in a fixed
 * 128-byte buffer, laid out in sequence with no padding. MediaFileName converts between text and
 * that buffer through UnicodeHelper. BinarySize caches the marshaled size, and
 * RecreateObjectFromBinary rebuilds an entry from bytes through MarshalHelp.ToManaged. Equality
 * treats file names case-insensitively, and the hash uses the matching comparer so it stays
 * consistent.
 */
using System;
using System.Runtime.InteropServices;
using Matrox.Utilities;


namespace Garvevik.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class MediaFileAuditEntry
    {
        public const int Id = 5;

        private static int binarySize = -1;

        private FileState state;

        /// <summary>
        /// The initializer sizes the array to the 128 bytes that SizeConst requires before any
        /// constructor runs, so the name setter always has a buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        private byte[] mediaFileName = new byte[128];


        public MediaFileAuditEntry()
        {
            // A default entry reports Unknown and has whatever name the blank buffer decodes to.
            State = FileState.Unknown;
        }


        public MediaFileAuditEntry(string mediaFileName, FileState state)
        {
            MediaFileName = mediaFileName;
            State = state;
        }


        public static int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(MediaFileAuditEntry));
                }
                return binarySize;
            }
        }


        public FileState State
        {
            get
            {
                return state;
            }

            set
            {
                state = value;
            }
        }


        public string MediaFileName
        {
            get
            {
                return UnicodeHelper.GetString(mediaFileName);
            }

            set
            {
                UnicodeHelper.GetBytes(value, mediaFileName);
            }
        }


        public static bool operator ==(MediaFileAuditEntry value1, MediaFileAuditEntry value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return value1.Equals(value2);
        }


        public static bool operator !=(MediaFileAuditEntry value1, MediaFileAuditEntry value2)
        {
            return !(value1 == value2);
        }


        public static object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<MediaFileAuditEntry>(data);
        }


        #region object methods
        public override string ToString()
        {
            // Prints only the state name; the file name does not appear.
            return State.ToString();
        }


        public override bool Equals(object obj)
        {
            // as gives null for null or for any other type, and the class is sealed, so this acts
            // like the exact-type check used elsewhere.
            MediaFileAuditEntry item = obj as MediaFileAuditEntry;
            return item != null &&
                   item.State == this.State &&
                   string.Compare(item.MediaFileName, this.MediaFileName, StringComparison.OrdinalIgnoreCase) == 0;
        }


        public override int GetHashCode()
        {
            // OrdinalIgnoreCase hashing matches the Equals comparison, so "Clip.MP4" and
            // "clip.mp4" with the same state are equal and hash alike.
            return Id.GetHashCode() ^
                   State.GetHashCode() ^
                   StringComparer.OrdinalIgnoreCase.GetHashCode(MediaFileName);
        }
        #endregion
    }
}
