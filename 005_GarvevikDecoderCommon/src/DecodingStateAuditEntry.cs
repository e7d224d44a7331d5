using System;
using System.Runtime.InteropServices;
using System.Text;
using Matrox.Utilities;

namespace Garvevik.Decoder.Common
{
	/// <summary>
	/// This structure is used to log elements in audit tracability mode.  This represents
	/// the decoding session status change.
	/// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class DecodingStateAuditEntry
    {
		#region Constants

        /// <summary> Log entry identifier. </summary>
        public const int Id = 1001;

		#endregion

		#region Private data

		/// <summary>
		/// This is the only instance field, so the marshalled record that BinarySize measures holds
		/// just this state. The constant Id is not part of the bytes.
		/// </summary>
		private DecoderState state;

		#endregion

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the DecodingStateAuditEntry class.  This
        /// runs an audit entry that stores information about the new decoder state.
        /// </summary>
		public DecodingStateAuditEntry()
		{
			// An entry built without a state starts at DecoderState.Initializing.
			State = DecoderState.Initializing;
		}

        /// <summary>
        /// Initializes a new instance of the DecodingStateAuditEntry class.  This
        /// runs an audit entry that stores information about the new decoder state.
        /// </summary>
		public DecodingStateAuditEntry(DecoderState newState)
		{
			// The value is stored unchecked. An enum can hold a number that matches no named
			// DecoderState.
			State = newState;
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
                    // The size follows the Pack = 1 sequential layout of the state field. It is
                    // fixed for the type, so it is measured once and kept.
                    binarySize = Marshal.SizeOf(typeof(DecodingStateAuditEntry));
                }
                return binarySize;
            }
        }

		/// <summary>
		/// Gets or sets the current state of the decoding session.
		/// </summary>
		/// <value>The state of the decoding session.</value>
		public DecoderState State
		{
			get { return state; }
			set { state = value; }
		}

        /// <summary>
        /// Operator "==".  Returns true if the underlying values are the same.
        /// </summary>
        /// <param name="value1">First value.</param>
        /// <param name="value2">Second value.</param>
        /// <returns>True if the values are the same, false otherwise.</returns>
        public static bool operator ==(DecodingStateAuditEntry value1, DecodingStateAuditEntry value2)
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
        public static bool operator !=(DecodingStateAuditEntry value1, DecodingStateAuditEntry value2)
        {
            // This is defined through ==, so the two operators can never disagree.
            return !(value1 == value2);
        }

        /// <summary>
        /// Recreates a DecodingStateAuditEntry from binary data.
        /// </summary>
        /// <param name="data">The buffer containing binary information of this object.</param>
        /// <returns>The recreated DecodingStateAuditEntry.</returns>
        public static object RecreateObjectFromBinary(byte[] data)
        {
            // Returns object rather than the entry type, so callers must cast the result.
            return MarshalHelp.ToManaged<DecodingStateAuditEntry>(data);
        }

        /// <summary>
        /// Formats our audit entry as a friendly string.
        /// </summary>
        /// <returns>Formatted string.</returns>
        public override string ToString()
        {
            // Prints the state alone, without the event number. A value that matches no named
            // state prints as its number.
            return state.ToString();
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

            // If not a decoding state audit entry then not the same
            if (this.GetType() != obj.GetType())
            {
                // Only an exact type match passes. The class is sealed, so this acts the same as
                // an is-test.
                return false;
            }

            // Two entries are equal exactly when their states are equal.
            DecodingStateAuditEntry to = (DecodingStateAuditEntry)obj;

            // Check all our member fields for equality.
            return to.State == this.State;
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>A hash code for the current DecodingStateAuditEntry.</returns>
        public override int GetHashCode()
        {
            // Id is the same for every entry of this type, so only the state changes the hash.
            // Entries with equal states get equal hashes, as Equals requires.
            return Id.GetHashCode() ^ state.GetHashCode();
        }

		#endregion

		#region Private data

        /// <summary>Size of this structure in bytes.</summary>
        static int binarySize = -1;

		#endregion
    }
}
