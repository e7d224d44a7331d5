/*
 * Records a network name change as a new and an old name, each held in a fixed 128-byte array so
 * the object marshals to a flat block of fixed size. BinarySize measures that block once,
 * RecreateObjectFromBinary turns such bytes back into an entry, and the name properties convert
 * between strings and the arrays through a helper. Equality, hashing and ToString all work on the
 * decoded names.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using Matrox.Utilities;

namespace Garvevik.Common
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public sealed class NetworkNameAuditEntry
    {
        /// <summary>
        /// Holds -1 until BinarySize first measures the layout; the size never changes, so later
        /// reads return the cached value.
        /// </summary>
        static private int binarySize = -1;
        
        public const int Id = 2;

        /// <summary>
        /// New Network Name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        private byte[] newNetworkName = new byte[128];     
        
        /// <summary>
        /// Old Network Name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        private byte[] oldNetworkName = new byte[128];

        #region Constructor.
        public NetworkNameAuditEntry()
        {
        }

        public NetworkNameAuditEntry(
            string newNetworkDeviceName, 
            string oldNetworkDeviceName)
        {
            // Both names go through the property setters, which write the text into the existing
            // 128-byte arrays rather than storing strings.
            NewNetworkName = newNetworkDeviceName;
            OldNetworkName = oldNetworkDeviceName;
        }
        #endregion

        #region Private members
        #endregion

        #region Properties
        static public int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    // With one-byte packing and the two 128-byte arrays as the only instance
                    // fields, this gives 256.
                    binarySize = Marshal.SizeOf(typeof(NetworkNameAuditEntry));
                }
                return binarySize;
            }
        }
        		
		public string NewNetworkName
        {
            get { return UnicodeHelper.GetString(newNetworkName); }
            set { UnicodeHelper.GetBytes(value, newNetworkName); }
        }
		
		public string OldNetworkName
        {
            get { return UnicodeHelper.GetString(oldNetworkName); }

            set { UnicodeHelper.GetBytes(value, oldNetworkName); }
        }
        #endregion

        #region Operators

        public static bool operator ==(NetworkNameAuditEntry value1, NetworkNameAuditEntry value2)
        {
            // Same reference, including both being null, is equal; after that a single null is
            // unequal, so Equals is only called on a non-null left side.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            return(value1.Equals(value2));
        }

        public static bool operator !=(NetworkNameAuditEntry value1, NetworkNameAuditEntry value2)
        {
            return !(value1 == value2);
        }

        #endregion

        #region IAuditEntry Members

        static public object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<NetworkNameAuditEntry>(data);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "New network name = {0}\nPrevious network name = {1}",
                NewNetworkName,
				OldNetworkName);

        }

        public override bool Equals(Object obj)
        {
            NetworkNameAuditEntry entry = obj as NetworkNameAuditEntry;
            // Compares the decoded strings, not the raw arrays.
            return((entry != null) && 
                   (entry.NewNetworkName == NewNetworkName) && 
                   (entry.OldNetworkName == OldNetworkName));
        }

        public override int GetHashCode()
        {
            return(Id.GetHashCode() ^ 
                   OldNetworkName.GetHashCode() ^
                   NewNetworkName.GetHashCode());
        }

        #endregion

    }
}
