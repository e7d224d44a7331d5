/*
 * Audit record for a change of display parameters, stored as a sequential, unpadded record whose
 * only instance field is a DisplayParameters value. Id 12 names the event. BinarySize caches
 * Marshal.SizeOf on first read, RecreateObjectFromBinary rebuilds an instance from bytes through
 * MarshalHelp.ToManaged, and equality and hashing go through the DisplayParameters value.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;


namespace Garvevik.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class DisplayParametersAuditEntry
    {
        public const int Id = 12;

        private static int binarySize = -1;

        private DisplayParameters parameters;


        public DisplayParametersAuditEntry()
        {
            // Gives the parameterless path a parameters object to compare, hash and print. The
            // other constructor stores the argument as it is.
            parameters = new DisplayParameters();
        }


        public DisplayParametersAuditEntry(DisplayParameters parameters)
        {
            Parameters = parameters;
        }


        public static int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    // Marshal.SizeOf runs once. Later reads return the stored size until the
                    // process ends.
                    binarySize = Marshal.SizeOf(typeof(DisplayParametersAuditEntry));
                }
                return binarySize;
            }
        }


        public DisplayParameters Parameters
        {
            get
            {
                return parameters;
            }

            set
            {
                parameters = value;
            }
        }


        public static bool operator ==(DisplayParametersAuditEntry value1, DisplayParametersAuditEntry value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            if (((object)value1 == null) || ((object)value2 == null))
            {
                return false;
            }
            // Two null references are equal, and a single null is unequal without calling Equals.
            return value1.Equals(value2);
        }


        public static bool operator !=(DisplayParametersAuditEntry value1, DisplayParametersAuditEntry value2)
        {
            return !(value1 == value2);
        }


        public static object RecreateObjectFromBinary(byte[] data)
        {
            return Matrox.Utilities.MarshalHelp.ToManaged<DisplayParametersAuditEntry>(data);
        }


        #region object methods
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Event id = {0}, parameter = {1}", Id, Parameters);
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
            DisplayParametersAuditEntry item = (DisplayParametersAuditEntry)obj;
            // Equality rests entirely on DisplayParameters' == operator. The Id takes no part,
            // since the types already matched.
            return item.Parameters == this.Parameters;
        }


        public override int GetHashCode()
        {
            // The Id is a constant XORed in, so the hash varies only with Parameters.
            return Id.GetHashCode() ^ Parameters.GetHashCode();
        }
        #endregion
    }
}
