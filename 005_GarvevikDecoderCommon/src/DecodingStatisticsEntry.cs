using System;
using System.Runtime.InteropServices;
using System.Text;
using Matrox.Utilities;
using static Garvevik.Common.GarvevikTypes;

namespace Garvevik.Decoder.Common
{
	/// <summary>
	/// This structure is used to log elements in audit tracability mode.  This represents
	/// global statistics on decoding session performance.
	/// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class DecodingStatisticsEntry
    {
		#region Constants

        /// <summary> Log entry identifier. </summary>
        public const int Id = 1003;

		#endregion

		#region Private data

        /// <summary> Holds information about the decoding statistics at a given time. </summary>
        private DecodingStatistics encodingStats;

		#endregion

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the DecodingStatisticsEntry class.  This
        /// runs an audit entry that stores decoding statistics information.
        /// </summary>
		public DecodingStatisticsEntry()
		{
            // Starts from a newly built statistics object, so the members that read DecodingStats
            // have values to use.
            encodingStats = new DecodingStatistics();
		}

        /// <summary>
        /// Initializes a new instance of the DecodingStatisticsEntry class.  This
        /// runs an audit entry that stores decoding statistics information.
        /// </summary>
        public DecodingStatisticsEntry(DecodingStatistics decodingStats)
		{
			// The statistics are stored without any check. The field name differs from the
			// constructor argument and the property, but all three refer to the same value.
			encodingStats = decodingStats;
		}

		#endregion

		#region Public properties, methods, and operator overloading

        /// <summary>
        /// Structure's binary size.
        /// </summary>
        public static int BinarySize
        {
            get
            {
                // A negative value means the size has not been measured yet. The field starts at
                // -1.
                if (binarySize < 0)
                {
                    // Only instance fields count under the Pack = 1 sequential layout, so the
                    // constant Id adds no bytes. The size is fixed for the type, so it is measured
                    // once and kept.
                    binarySize = Marshal.SizeOf(typeof(DecodingStatisticsEntry));
                }
                return binarySize;
            }
        }

		/// <summary>
		/// Gets or sets the decoding statistics.
		/// </summary>
		/// <value>The information about the decoding statistics.</value>
		public DecodingStatistics DecodingStats
		{
            get { return encodingStats; }
            set { encodingStats = value; }
		}

        /// <summary>
        /// Operator "==".  Returns true if the underlying values are the same.
        /// </summary>
        /// <param name="value1">First value.</param>
        /// <param name="value2">Second value.</param>
        /// <returns>True if the values are the same, false otherwise.</returns>
        public static bool operator ==(DecodingStatisticsEntry value1, DecodingStatisticsEntry value2)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(value1, value2))
            {
                // Two null references count as equal.
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)value1 == null) || ((object)value2 == null))
            {
                // The casts to object above keep these null tests from calling this operator
                // again.
                return false;
            }

            // Return true if the fields match:
            return value1.Equals(value2);
        }

        /// <summary>
        /// Operator "!=".  Returns true if the underlying values are not the same.
        /// </summary>
        /// <param name="value1">First value.</param>
        /// <param name="value2">Second value.</param>
        /// <returns>True if the values are not the same, false otherwise.</returns>
        public static bool operator !=(DecodingStatisticsEntry value1, DecodingStatisticsEntry value2)
        {
            // This is defined through ==, so the two operators can never disagree.
            return !(value1 == value2);
        }

        /// <summary>
        /// Recreates a DecodingStatisticsEntry from binary data.
        /// </summary>
        /// <param name="data">The buffer containing binary information of this object.</param>
        /// <returns>The recreated DecodingStatisticsEntry.</returns>
        public static object RecreateObjectFromBinary(byte[] data)
        {
            // Returns object rather than the entry type, so callers must cast the result.
            return MarshalHelp.ToManaged<DecodingStatisticsEntry>(data);
        }

        /// <summary>
        /// Formats our audit entry as a friendly string.
        /// </summary>
        /// <returns>Formatted string.</returns>
        public override string ToString()
        {
            // Printing is left to DecodingStatistics. The event number is not included.
            return DecodingStats.ToString();
        }

        /// <summary>
        /// Checks if the object is equal to this audit entry object.
        /// </summary>
        /// <param name="obj">Object to compare against.</param>
        /// <returns>true if the values are the same.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // If not a decoding statistics audit entry then not the same
            if (this.GetType() != obj.GetType())
            {
                // Only an exact type match passes. The class is sealed, so this acts the same as
                // an is-test.
                return false;
            }

            // Equality compares these eight statistics one by one, not through DecodingStatistics'
            // own equality. Any other field of DecodingStatistics is ignored. GetHashCode must use
            // the same set of fields, or equal entries could hash differently.
            DecodingStatisticsEntry to = (DecodingStatisticsEntry)obj;

            // Check all our member fields for equality.
            return to.DecodingStats.CurrentState == this.DecodingStats.CurrentState &&
                   to.DecodingStats.ElapsedTimeUsec == this.DecodingStats.ElapsedTimeUsec &&
                   to.DecodingStats.NbBitsTotal == this.DecodingStats.NbBitsTotal &&
                   to.DecodingStats.NbPacketsTotal == this.DecodingStats.NbPacketsTotal &&
                   to.DecodingStats.NbFramesTotal == this.DecodingStats.NbFramesTotal &&
                   to.DecodingStats.NbPacketsDropped == this.DecodingStats.NbPacketsDropped &&
                   to.DecodingStats.NbIncompleteFrames == this.DecodingStats.NbIncompleteFrames &&
                   to.DecodingStats.NbLateFrames == this.DecodingStats.NbLateFrames;
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>A hash code for the current DecodingStatisticsEntry.</returns>
        public override int GetHashCode()
        {
            // This is an XOR of the same eight fields that Equals compares, so field order does
            // not matter. Fields with equal hash codes cancel out. For example, NbPacketsTotal and
            // NbFramesTotal both hashing to 5 contribute 5 ^ 5 = 0.
            return Id.GetHashCode() ^
                   this.DecodingStats.CurrentState.GetHashCode() ^
                   this.DecodingStats.ElapsedTimeUsec.GetHashCode() ^
                   this.DecodingStats.NbBitsTotal.GetHashCode() ^
                   this.DecodingStats.NbPacketsTotal.GetHashCode() ^
                   this.DecodingStats.NbFramesTotal.GetHashCode() ^
                   this.DecodingStats.NbPacketsDropped.GetHashCode() ^
                   this.DecodingStats.NbIncompleteFrames.GetHashCode() ^
                   this.DecodingStats.NbLateFrames.GetHashCode();
        }

		#endregion

		#region Private data

        /// <summary>Size of this structure in bytes.</summary>
        static int binarySize = -1;

		#endregion
    }
}
