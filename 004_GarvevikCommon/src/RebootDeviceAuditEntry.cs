/*
 * Audit record carrying nothing but its creation time in ticks. The parameterless constructor
 * stamps the current local time, the record marshals to a flat block whose size BinarySize caches,
 * and RecreateObjectFromBinary rebuilds an entry from such bytes. Equality and hashing rest only
 * on that tick count.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using Matrox.Utilities;

namespace Garvevik.Common
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public class RebootDeviceAuditEntry
    {
        static private int binarySize = -1;
        
        public const int Id = 13;

        #region Constructor.
        public RebootDeviceAuditEntry()
        {
            // Ticks count 100-nanosecond steps, so two entries made within the same tick compare
            // equal.
            TimeStamp = DateTime.Now.Ticks;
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
                    binarySize = Marshal.SizeOf(typeof(RebootDeviceAuditEntry));
                }
                return binarySize;
            }
        }

        /// <summary>
        /// Private, so outside code can't change the stamp; its backing field is the record's only
        /// marshalled data.
        /// </summary>
        private long TimeStamp
        {
            get;
            set;
        }
        #endregion

        #region IAuditEntry Members

        static public object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<RebootDeviceAuditEntry>(data);
        }

        public static bool operator ==(RebootDeviceAuditEntry value1, RebootDeviceAuditEntry value2)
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

        public static bool operator !=(RebootDeviceAuditEntry value1, RebootDeviceAuditEntry value2)
        {
            return !(value1 == value2);
        }
      
        public override string ToString()
        {
            // Prints the raw tick count, not a formatted date.
            return "RebootDeviceAuditEntry created at " +
                   TimeStamp.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(Object obj)
        {
            RebootDeviceAuditEntry entry = obj as RebootDeviceAuditEntry;
            return ((entry != null) &&
                    entry.TimeStamp.Equals(TimeStamp));
        }
        public override int GetHashCode()
        {
            // Objects equal by TimeStamp share a hash, since the Id term is the same for every
            // instance.
            return(Id.GetHashCode() ^
                     TimeStamp.GetHashCode());
        }
        #endregion
    }
}
