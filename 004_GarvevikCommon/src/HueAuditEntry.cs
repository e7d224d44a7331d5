/*
 * Audit record of a hue change whose only instance field is a signed level, stored as a
 * sequential, unpadded record. Id 8 names the event. BinarySize caches the marshaled size,
 * RecreateObjectFromBinary rebuilds an entry from bytes through MarshalHelp.ToManaged, and
 * equality and hashing use the level alone.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;


namespace Garvevik.Common
{
    [Serializable]
    [StructLayout (LayoutKind.Sequential,  Pack = 1)]
    public sealed class HueAuditEntry
    {
        public const int Id = 8;

        private static int binarySize = -1;

        /// <summary>
        /// Signed, unlike the unsigned brightness and contrast levels, so negative levels can be
        /// stored. It is 4 bytes, so BinarySize is 4.
        /// </summary>
        private int level;


        public HueAuditEntry()
        { }


        public HueAuditEntry(int level)
        {
            Level = level;
        }


        public static int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(HueAuditEntry));
                }
                return binarySize;
            }
        }


        public int Level
        {
            get
            {
                return level;
            }

            set
            {
                level = value;
            }
        }


        public static bool operator ==(HueAuditEntry value1, HueAuditEntry value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            // Reached only when both are non-null and not the same reference.
            return value1.Equals(value2);
        }


        public static bool operator !=(HueAuditEntry value1, HueAuditEntry value2)
        {
            return !(value1 == value2);
        }


        public static object RecreateObjectFromBinary(byte[] data)
        {
            return Matrox.Utilities.MarshalHelp.ToManaged<HueAuditEntry>(data);
        }


        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Event id = {0}, parameter = {1}", HueAuditEntry.Id, Level);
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
            HueAuditEntry item = (HueAuditEntry)obj;
            // Only Level is compared; the Id is the same for every instance.
            return item.Level == this.Level;
        }


        public override int GetHashCode()
        {
            int id = Id;
            // int hashes to its own value, so Level -1 gives 8 ^ -1 = -9.
            return id.GetHashCode() ^ Level.GetHashCode();
        }
    }
}
