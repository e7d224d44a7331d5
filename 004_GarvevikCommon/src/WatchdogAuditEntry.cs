/*
 * Audit record of a monitored process's state, carrying the state, the process name in a fixed
 * 128-byte array and a time in ticks. Only the constructor sets name and time, since their setters
 * are private; BinarySize measures the marshalled block once and RecreateObjectFromBinary rebuilds
 * an entry from such bytes. Equality covers name and state but not the time, and ToString shows
 * the state alone.
 */
using System;
using System.Runtime.InteropServices;
using Matrox.Utilities;

namespace Garvevik.Common
{
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    [Serializable]
    public class WatchdogAuditEntry
    {
        #region Constructor.
        /// <summary>
        /// There is no parameterless constructor, so each entry built in code gets all three
        /// values; the DateTime is reduced to its tick count, dropping its Kind.
        /// </summary>
        public WatchdogAuditEntry(MonitoredProcessState processState, string processName, DateTime timestamp)
        {
            ProcessState = processState;
            ProcessName  = processName;
            Timestamp    = timestamp.Ticks;
        }
        #endregion


        #region Private members
        MonitoredProcessState processState;
        static private int    binarySize = -1;

        /// <summary>
        /// The name is held inline as a fixed 128-byte buffer, like FriendlyNameAuditEntry's names,
        /// so the record's bytes carry the name itself.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        private byte[] processName = new byte[128];

        public const int Id = 4;
        #endregion


        #region Properties
        static public int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(WatchdogAuditEntry));
                }
                return binarySize;
            }
        }

        public MonitoredProcessState ProcessState
        {
            get { return processState; }
            set { processState = value; }
        }

        public string ProcessName
        {
            get { return UnicodeHelper.GetString(processName); }
            // Writes into the existing 128-byte array, so the array length stays the one the
            // layout declares.
            private set { UnicodeHelper.GetBytes(value, processName); }
        }

        public long Timestamp
        {
            get;
            private set;
        }
        #endregion


        #region IAuditEntry Members

        static public object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<WatchdogAuditEntry>(data);
        }

        public static bool operator ==(WatchdogAuditEntry value1, WatchdogAuditEntry value2)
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

        public static bool operator !=(WatchdogAuditEntry value1, WatchdogAuditEntry value2)
        {
            return !(value1 == value2);
        }

        public override string ToString()
        {
            return ProcessState.ToString();
        }

        public override bool Equals(Object obj)
        {
            WatchdogAuditEntry entry = obj as WatchdogAuditEntry;
            // Two entries for the same process and state at different times compare equal.
            return ((entry != null) && 
                    (entry.ProcessName == ProcessName) &&
                    (entry.ProcessState == ProcessState));
        }
        public override int GetHashCode()
        {
            // The hash uses only Id and state, a subset of what Equals compares, so equal entries
            // still hash alike.
            return(Id.GetHashCode()          ^
                     ProcessState.GetHashCode());
        }
        #endregion
    }
}
