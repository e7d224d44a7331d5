using System;
using System.Runtime.InteropServices;
using System.Text;
using Matrox.Utilities;
using static Garvevik.Common.GarvevikTypes;

namespace Garvevik.Decoder.Common
{
	/// <summary>
	/// This structure is used to log elements in audit tracability mode.  This represents
	/// global statistics on playing session performance.
	/// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class PlayingStatisticsEntry
    {
		#region Constants

        /// <summary> Log entry identifier. </summary>
        public const int Id = 1004;

		#endregion

		#region Private data

        /// <summary> Holds information about the playing statistics at a given time. </summary>
        private PlayerStatistics playingStats;

		#endregion

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the PlayingStatisticsEntry class.  This
        /// runs an audit entry that stores playing statistics information.
        /// </summary>
		public PlayingStatisticsEntry()
		{
            // Starts from a newly built statistics object, so the members that read PlayingStats
            // have values to use.
            playingStats = new PlayerStatistics();
		}

        /// <summary>
        /// Initializes a new instance of the PlayingStatisticsEntry class.  This
        /// runs an audit entry that stores playing statistics information.
        /// </summary>
        public PlayingStatisticsEntry(PlayerStatistics playingStats)
        {
            // The statistics are stored without any check.
            this.playingStats = playingStats;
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
                    binarySize = Marshal.SizeOf(typeof(PlayingStatisticsEntry));
                }
                return binarySize;
            }
        }

		/// <summary>
		/// Gets or sets the playing statistics.
		/// </summary>
		/// <value>The information about the playing statistics.</value>
		public PlayerStatistics PlayingStats
		{
			get { return playingStats; }
			set { playingStats = value; }
		}

        /// <summary>
        /// Operator "==".  Returns true if the underlying values are the same.
        /// </summary>
        /// <param name="value1">First value.</param>
        /// <param name="value2">Second value.</param>
        /// <returns>True if the values are the same, false otherwise.</returns>
        public static bool operator ==(PlayingStatisticsEntry value1, PlayingStatisticsEntry value2)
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
        public static bool operator !=(PlayingStatisticsEntry value1, PlayingStatisticsEntry value2)
        {
            // This is defined through ==, so the two operators can never disagree.
            return !(value1 == value2);
        }

        /// <summary>
        /// Recreates a PlayingStatisticsEntry from binary data.
        /// </summary>
        /// <param name="data">The buffer containing binary information of this object.</param>
        /// <returns>The recreated PlayingStatisticsEntry.</returns>
        public static object RecreateObjectFromBinary(byte[] data)
        {
            // Returns object rather than the entry type, so callers must cast the result.
            return MarshalHelp.ToManaged<PlayingStatisticsEntry>(data);
        }

        /// <summary>
        /// Formats our audit entry as a friendly string.
        /// </summary>
        /// <returns>Formatted string.</returns>
        public override string ToString()
        {
            // Printing is left to PlayerStatistics. The event number is not included.
            return PlayingStats.ToString();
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

            // If not a playing statistics audit entry then not the same
            if (this.GetType() != obj.GetType())
            {
                // Only an exact type match passes. The class is sealed, so this acts the same as
                // an is-test.
                return false;
            }

            // Equality compares these six fields one by one, not through PlayerStatistics' own
            // equality. Any other field of PlayerStatistics is ignored. GetHashCode must use the
            // same six fields, or equal entries could hash differently.
            PlayingStatisticsEntry to = (PlayingStatisticsEntry)obj;

            // Check all our member fields for equality.
            return to.PlayingStats.CurrentState == this.PlayingStats.CurrentState &&
                   to.PlayingStats.CurrentVideoTrackId == this.PlayingStats.CurrentVideoTrackId &&
                   to.PlayingStats.CurrentAudioTrackId == this.PlayingStats.CurrentAudioTrackId &&
                   to.PlayingStats.ElapsedTimeUsec == this.PlayingStats.ElapsedTimeUsec &&
                   to.PlayingStats.VideoTimeUsec == this.PlayingStats.VideoTimeUsec &&
                   to.PlayingStats.AudioTimeUsec == this.PlayingStats.AudioTimeUsec;
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>A hash code for the current PlayingStatisticsEntry.</returns>
        public override int GetHashCode()
        {
            // This is an XOR of the same six fields that Equals compares. Fields with equal hash
            // codes cancel out. For example, a video and an audio track id that both hash to 3
            // contribute 3 ^ 3 = 0.
            return Id.GetHashCode() ^
                   this.PlayingStats.CurrentState.GetHashCode() ^
                   this.PlayingStats.CurrentVideoTrackId.GetHashCode() ^
                   this.PlayingStats.CurrentAudioTrackId.GetHashCode() ^
                   this.PlayingStats.ElapsedTimeUsec.GetHashCode() ^
                   this.PlayingStats.VideoTimeUsec.GetHashCode() ^
                   this.PlayingStats.AudioTimeUsec.GetHashCode();
        }

		#endregion

		#region Private data

        /// <summary>Size of this structure in bytes.</summary>
        static int binarySize = -1;

		#endregion
    }
}
