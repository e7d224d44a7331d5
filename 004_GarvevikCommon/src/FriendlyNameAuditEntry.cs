/*
 * Audit record of a device friendly-name change, holding the new and previous names as fixed
 * 128-byte buffers in a sequential, unpadded record. The string properties convert between text
 * and these buffers through UnicodeHelper, so the binary layout never changes size. BinarySize
 * caches the marshaled size, and RecreateObjectFromBinary rebuilds an entry from bytes through
 * MarshalHelp.ToManaged. Equality and hashing work on the decoded strings.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Matrox.Utilities;


namespace Garvevik.Common
{
    [Serializable]
    [StructLayout (LayoutKind.Sequential, Pack = 1)]
    public sealed class FriendlyNameAuditEntry
    {
        public const int Id = 1;

        private static int binarySize = -1;

        /// <summary>
        /// ByValArray with SizeConst = 128 marshals the array inline as exactly 128 bytes. The
        /// initializer makes the array match that length, and it runs before any constructor body,
        /// so the setters always have a buffer to fill.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        private byte[] newFriendlyName = new byte[128];

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        private byte[] oldFriendlyName = new byte[128];


        public FriendlyNameAuditEntry()
        { }


        public FriendlyNameAuditEntry(string newFriendlyDeviceName, string oldFriendlyDeviceName)
        {
            // Both setters encode into the existing buffers rather than replacing them, so the
            // arrays stay at the declared size.
            NewFriendlyName = newFriendlyDeviceName;
            OldFriendlyName = oldFriendlyDeviceName;
        }


        public static int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    // Two inline 128-byte arrays and no other instance fields give 256 bytes.
                    binarySize = Marshal.SizeOf(typeof(FriendlyNameAuditEntry));
                }
                return binarySize;
            }
        }


        public string NewFriendlyName
        {
            get
            {
                // Each read decodes the buffer again, so the string always reflects the current
                // bytes.
                return UnicodeHelper.GetString(newFriendlyName);
            }

            set
            {
                // The value is written into the existing newFriendlyName array; the field itself
                // is never reassigned.
                UnicodeHelper.GetBytes(value, newFriendlyName);
            }
        }


        public string OldFriendlyName
        {
            get
            {
                return UnicodeHelper.GetString(oldFriendlyName);
            }

            set
            {
                UnicodeHelper.GetBytes(value, oldFriendlyName);
            }
        }


        public static bool operator ==(FriendlyNameAuditEntry value1, FriendlyNameAuditEntry value2)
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


        public static bool operator !=(FriendlyNameAuditEntry value1, FriendlyNameAuditEntry value2)
        {
            return !(value1 == value2);
        }


        public static object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<FriendlyNameAuditEntry>(data);
        }


        #region object methods
        public override string ToString()
        {
            // Unlike the other audit records, this prints a readable two-line message with the
            // names instead of the Id.
            return string.Format(CultureInfo.InvariantCulture, "Friendly name changed.\n\tNew friendly name = {0}\n\tPrevious friendly name = {1}", NewFriendlyName, OldFriendlyName);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            FriendlyNameAuditEntry item = (FriendlyNameAuditEntry)obj;
            // String == is ordinal and case-sensitive, so names that differ only in letter case
            // are unequal.
            return item.NewFriendlyName == NewFriendlyName && item.OldFriendlyName == OldFriendlyName;
        }


        public override int GetHashCode()
        {
            // The ?? guards mean a null decoded name hashes like an empty one instead of throwing.
            return Id.GetHashCode() ^ (OldFriendlyName ?? string.Empty).GetHashCode() ^ (NewFriendlyName ?? string.Empty).GetHashCode();
        }
        #endregion
    }
}
