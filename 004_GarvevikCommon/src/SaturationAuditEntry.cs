/*
 * Audit record for a saturation change, holding one unsigned level. The level is the only instance
 * field, so the marshalled block is four bytes, measured once by BinarySize;
 * RecreateObjectFromBinary rebuilds an entry from such bytes, and equality, hashing and text all
 * derive from the level.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using Matrox.Utilities;

namespace Garvevik.Common
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    //! <summary>Audit entry for saturation update.</summary>
    public sealed class SaturationAuditEntry
    {
        /// <summary>
        /// -1 means not yet measured; the first BinarySize read replaces it with 4 and later reads
        /// reuse it.
        /// </summary>
        static private int binarySize = -1;
        
        public const int Id = 9;

        #region Constructor.
        /// <summary>
        /// Leaves the level at 0.
        /// </summary>
        public SaturationAuditEntry()
        {
        }

        public SaturationAuditEntry(uint level)
        {
            Level = level;
        }
        #endregion

        #region Private members

        uint level;
        #endregion

        #region Properties

        static public int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(SaturationAuditEntry));
                }
                return binarySize;
            }
        }

        public uint Level
        {
            get { return level; }
            set { level = value; }
        }
        #endregion

        #region IAuditEntry Members

        static public object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<SaturationAuditEntry>(data);
        }

        public static bool operator ==(SaturationAuditEntry value1, SaturationAuditEntry value2)
        {
            // Covers the same instance and two nulls; a single null then yields false before
            // Equals runs.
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

        public static bool operator !=(SaturationAuditEntry value1, SaturationAuditEntry value2)
        {
            return !(value1 == value2);
        }
      
        public override string ToString()
        {
            // For level 75 this gives 'Event id = 9, parameter = 75'.
            return string.Format(CultureInfo.InvariantCulture,
                "Event id = {0}, parameter = {1}",
                SaturationAuditEntry.Id,
                Level);
        }

        public override bool Equals(Object obj)
        {
            SaturationAuditEntry entry = obj as SaturationAuditEntry;
            return ((entry != null) && 
                     entry.Level.Equals(Level));
        }
        public override int GetHashCode()
        {
            // Entries with the same level always hash alike, because Id is constant.
            return(SaturationAuditEntry.Id.GetHashCode() ^
                     Level.GetHashCode());
        }
        #endregion
    }
}
