/*
 * Defines three audit records, for audio playback parameters, brightness and contrast. Each is a
 * sealed class laid out in sequence with no padding, so its instance fields form a fixed binary
 * record. Each has a constant Id naming the event kind and a BinarySize that is computed on first
 * read and then cached. A static RecreateObjectFromBinary passes a byte array to
 * MarshalHelp.ToManaged to rebuild an instance. Equality compares the single payload value, == and
 * != route through Equals, and ToString prints the Id with that payload.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;


namespace Garvevik.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class AudioPlaybackParametersAuditEntry
    {
        /// <summary>
        /// Event kind number, used in ToString and mixed into GetHashCode. As a const it is static
        /// and takes no space in the marshaled record.
        /// </summary>
        public const int Id = 10;

        /// <summary>
        /// -1 means the size has not been computed yet. BinarySize replaces it on the first read,
        /// and later reads return the stored value.
        /// </summary>
        private static int binarySize = -1;

        private AudioPlaybackParameters parameters;


        public AudioPlaybackParametersAuditEntry()
        {
            // Gives the parameterless path a real parameters object, so Parameters and GetHashCode
            // have an instance to work on. The other constructor stores whatever it is passed.
            parameters = new AudioPlaybackParameters();
        }


        public AudioPlaybackParametersAuditEntry(AudioPlaybackParameters parameters)
        {
            Parameters = parameters;
        }


        public static int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    // With sequential layout and Pack = 1, only instance fields are counted,
                    // placed back to back with no padding. The static cache and the const Id are
                    // not counted.
                    binarySize = Marshal.SizeOf(typeof(AudioPlaybackParametersAuditEntry));
                }
                return binarySize;
            }
        }


        public AudioPlaybackParameters Parameters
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


        /// <summary>
        /// Casting to object before the null test stops that test from calling this operator again.
        /// Two nulls are equal through ReferenceEquals, one null gives false, and otherwise Equals
        /// decides.
        /// </summary>
        public static bool operator ==(AudioPlaybackParametersAuditEntry value1, AudioPlaybackParametersAuditEntry value2)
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


        public static bool operator !=(AudioPlaybackParametersAuditEntry value1, AudioPlaybackParametersAuditEntry value2)
        {
            return !(value1 == value2);
        }


        /// <summary>
        /// Callers get object back and must cast it to this type.
        /// </summary>
        public static object RecreateObjectFromBinary(byte[] data)
        {
            return Matrox.Utilities.MarshalHelp.ToManaged<AudioPlaybackParametersAuditEntry>(data);
        }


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
            // GetType matched just above, so this cast cannot fail.
            AudioPlaybackParametersAuditEntry item = (AudioPlaybackParametersAuditEntry)obj;
            // The payload is compared through AudioPlaybackParameters' own == operator.
            return item.Parameters == this.Parameters;
        }


        public override int GetHashCode()
        {
            // Id is the same for every instance, and XOR with a constant maps values one to one.
            // Collisions within this type therefore depend only on Parameters.
            return Id.GetHashCode() ^ Parameters.GetHashCode();
        }
    }


    [Serializable]
    [StructLayout (LayoutKind.Sequential, Pack = 1)]
    public sealed class BrightnessAuditEntry
    {
        public const int Id = 6;

        private static int binarySize = -1;

        /// <summary>
        /// The only instance field is a 4-byte unsigned value, so BinarySize comes to 4.
        /// </summary>
        private uint level;


        public BrightnessAuditEntry()
        { }


        public BrightnessAuditEntry(uint level)
        {
            Level = level;
        }


        public static int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(BrightnessAuditEntry));
                }
                return binarySize;
            }
        }


        public uint Level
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


        public static bool operator ==(BrightnessAuditEntry value1, BrightnessAuditEntry value2)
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


        public static bool operator !=(BrightnessAuditEntry value1, BrightnessAuditEntry value2)
        {
            return !(value1 == value2);
        }


        public static object RecreateObjectFromBinary(byte[] data)
        {
            return Matrox.Utilities.MarshalHelp.ToManaged<BrightnessAuditEntry>(data);
        }


        #region object methods
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Event id = {0}, parameter = {1}", Id, Level);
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
            BrightnessAuditEntry item = (BrightnessAuditEntry)obj;
            // Only Level is compared, so two entries built with the same level are equal.
            return item.Level == this.Level;
        }


        public override int GetHashCode()
        {
            // int and uint hash to their own bit pattern, so Level 3 gives 6 ^ 3 = 5.
            return BrightnessAuditEntry.Id.GetHashCode() ^
                   Level.GetHashCode();
        }
        #endregion
    }


    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class ContrastAuditEntry
    {
        public const int Id = 7;

        private static int binarySize = -1;

        /// <summary>
        /// Same 4-byte unsigned payload as the brightness record; only the Id tells the two kinds
        /// apart.
        /// </summary>
        private uint level;


        public ContrastAuditEntry()
        { }


        public ContrastAuditEntry(uint level)
        {
            Level = level;
        }


        public static int BinarySize
        {
            get
            {
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(ContrastAuditEntry));
                }
                return binarySize;
            }
        }


        public uint Level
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


        public static bool operator ==(ContrastAuditEntry value1, ContrastAuditEntry value2)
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


        public static bool operator !=(ContrastAuditEntry value1, ContrastAuditEntry value2)
        {
            return !(value1 == value2);
        }


        public static object RecreateObjectFromBinary(byte[] data)
        {
            return Matrox.Utilities.MarshalHelp.ToManaged<ContrastAuditEntry>(data);
        }


        #region object methods
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Event id = {0}, parameter = {1}", Id, Level);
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
            ContrastAuditEntry item = (ContrastAuditEntry)obj;
            return item.Level == this.Level;
        }


        public override int GetHashCode()
        {
            // Level 3 hashes to 7 ^ 3 = 4, while a brightness entry at the same level gives 5.
            return Id.GetHashCode() ^ Level.GetHashCode();
        }
        #endregion
   }
}
