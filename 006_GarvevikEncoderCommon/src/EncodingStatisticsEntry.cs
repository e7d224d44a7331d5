using System;
using System.Linq;
using System.Text;
using Matrox.Utilities;
using static Garvevik.Common.GarvevikTypes;
using System.Runtime.InteropServices;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Entry representing encoding statistics.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class EncodingStatisticsEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingStatisticsEntry"/> class.
        /// </summary>
        public EncodingStatisticsEntry()
        {
            // The default instance holds a fresh EncodingStatistics, so EncodingStats has a value
            // even before one is assigned.
            encodingStats = new EncodingStatistics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingStatisticsEntry"/> class.
        /// </summary>
        /// <param name="encodingStats">Encoding statistics for encoding performance monitoring.</param>
        public EncodingStatisticsEntry(EncodingStatistics encodingStats)
        {
            // Assigned directly to the field with no checks.
            this.encodingStats = encodingStats;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the size in bytes of an <see cref="EncodingStatisticsEntry"/> instance.
        /// </summary>
        public static int BinarySize
        {
            get
            {
                // A negative value means the size has not been measured yet. Marshal.SizeOf runs
                // once, and later calls return the cached count. If two threads both reach this
                // line, they store the same number.
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(EncodingStatisticsEntry));
                }
                return binarySize;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EncodingStatistics"/>.
        /// </summary>
        public EncodingStatistics EncodingStats
        {
            get
            {
                return encodingStats;
            }
            set
            {
                encodingStats = value;
            }
        }

        #endregion

        #region Operator overloads

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="value1">Left hand object.</param>
        /// <param name="value2">Right hand object.</param>
        /// <returns><b>true</b> when the specified objects are equal; otherwise, <b>false</b>.</returns>
        public static bool operator ==(EncodingStatisticsEntry value1, EncodingStatisticsEntry value2)
        {
            // This also covers both sides being null. The casts to object below keep the null
            // tests from calling this operator again.
            if (object.ReferenceEquals(value1, value2))
            {
                return true;
            }
            if ((object)value1 == null || (object)value2 == null)
            {
                return false;
            }
            return value1.Equals(value2);
        }

        /// <summary>
        /// Determines whether the specified objects are not equal.
        /// </summary>
        /// <param name="value1">Left hand object.</param>
        /// <param name="value2">Right hand object.</param>
        /// <returns><b>true</b> when the specified objects are not equal; otherwise, <b>false</b>.</returns>
        public static bool operator !=(EncodingStatisticsEntry value1, EncodingStatisticsEntry value2)
        {
            return !(value1 == value2);
        }

        #endregion

        #region Public methods


        /// <summary>
        /// Creates an instance of the class from serialized data.
        /// </summary>
        /// <param name="data">Binary representation of the object.</param>
        /// <returns>A recreated instance of the class.</returns>
        public static object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<EncodingStatisticsEntry>(data);
        }

        /// <summary>
        /// Returns a string that represents the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            // The text comes entirely from EncodingStatistics; the Id is not printed.
            return EncodingStats.ToString();
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns><b>true</b> if the specified object is equal to the current object; otherwise, <b>false</b>.</returns>
        /// <param name="obj">An object to compare with this instance.</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Only an exact type match can be equal. Because this class is sealed, that means
            // another EncodingStatisticsEntry.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            EncodingStatisticsEntry other = (EncodingStatisticsEntry)obj;
            
            // Six members are compared one by one. A member added to EncodingStatistics has no
            // effect on equality until it is listed here, and the same list is kept in
            // GetHashCode.
            return other.EncodingStats.CurrentState == EncodingStats.CurrentState &&
                   other.EncodingStats.ElapsedTimeUsec == EncodingStats.ElapsedTimeUsec &&
                   other.EncodingStats.NbBitsLastSec == EncodingStats.NbBitsLastSec &&
                   other.EncodingStats.NbBitsTotal == EncodingStats.NbBitsTotal &&
                   other.EncodingStats.NbFramesLastSec == EncodingStats.NbFramesLastSec &&
                   other.EncodingStats.NbFramesTotal == EncodingStats.NbFramesTotal;
        }

        /// <summary>
        /// Returns a hash code for this <see cref="EncodingStatisticsEntry"/>, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </summary>
        /// <returns>Returns an integer value that specifies a hash value for this <see cref="EncodingStatisticsEntry"/>.</returns>
        public override int GetHashCode()
        {
            // This XORs the same six members that Equals compares, so equal entries get equal hash
            // codes. Id 2005 is shared by all instances and only shifts the result.
            return Id.GetHashCode() ^
                   EncodingStats.CurrentState.GetHashCode() ^
                   EncodingStats.ElapsedTimeUsec.GetHashCode() ^
                   EncodingStats.NbBitsLastSec.GetHashCode() ^
                   EncodingStats.NbBitsTotal.GetHashCode() ^
                   EncodingStats.NbFramesLastSec.GetHashCode() ^
                   EncodingStats.NbFramesTotal.GetHashCode();  
        }

        #endregion

        #region Constants

        /// <summary>
        /// Id for audit entries with a <see cref="EncodingStatisticsEntry"/>.
        /// </summary>
        public const int Id = 2005;

        #endregion

        #region Private fields

        /// <summary>
        /// Static fields are not part of the marshalled layout, so this cache does not count toward
        /// BinarySize.
        /// </summary>
        private static int binarySize = -1; // temporary variable to avoid calling the Marshal.SizeOf() method every time a instance is created
        /// <summary>
        /// This is the only instance field, so the marshalled layout of EncodingStatistics defines
        /// this entry's bytes.
        /// </summary>
        private EncodingStatistics encodingStats;
        #endregion
    }
}
