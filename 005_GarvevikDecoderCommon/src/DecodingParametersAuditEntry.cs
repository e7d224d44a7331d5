using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Matrox.Utilities;

namespace Garvevik.Decoder.Common
{
	/// <summary>
	/// This structure is used to log elements in audit tracability mode.  This represents
	/// details about the parameters passed to the decoder.
	/// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class DecodingParametersAuditEntry
    {
		#region Constants

        /// <summary> Log entry identifier. </summary>
        public const int Id = 1002;

		#endregion

		#region Private data

        /// <summary> Holds information about the decoding parameters at a given time. </summary>
        private DecodingParameters parameters;

		#endregion

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the DecodingParametersAuditEntry class.  This
        /// runs an audit entry that stores decoding parameters information.
        /// </summary>
		public DecodingParametersAuditEntry()
		{
			// Starts from a newly built parameter set, so an entry made this way has parameters to
			// print, compare and hash.
			this.parameters = new DecodingParameters();
		}

        /// <summary>
        /// Initializes a new instance of the DecodingParametersAuditEntry class.  This
        /// runs an audit entry that stores decoding parameters information.
        /// </summary>
        public DecodingParametersAuditEntry(DecodingParameters parameters)
		{
			// Goes through the property setter, which stores the argument without any check.
			this.Parameters = parameters;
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
                    // Marshal.SizeOf measures the sequential layout with Pack = 1, so there is no
                    // padding between fields. Only instance fields count, so the constant Id adds
                    // no bytes. The size is fixed for the type, so it is measured once and kept.
                    // Concurrent first calls each store the same number.
                    binarySize = Marshal.SizeOf(typeof(DecodingParametersAuditEntry));
                }
                return binarySize;
            }
        }

		/// <summary>
		/// Gets or sets the decoding parameters.
		/// </summary>
		/// <value>The information about the decoding parameters.</value>
		public DecodingParameters Parameters
		{
			get { return parameters; }
			set { parameters = value; }
		}

        /// <summary>
        /// Operator "==".  Returns true if the underlying values are the same.
        /// </summary>
        /// <param name="value1">First value.</param>
        /// <param name="value2">Second value.</param>
        /// <returns>True if the values are the same, false otherwise.</returns>
        public static bool operator ==(DecodingParametersAuditEntry value1, DecodingParametersAuditEntry value2)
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
        public static bool operator !=(DecodingParametersAuditEntry value1, DecodingParametersAuditEntry value2)
        {
            // This is defined through ==, so the two operators can never disagree.
            return !(value1 == value2);
        }

        /// <summary>
        /// Recreates a DecodingParametersAuditEntry from binary data.
        /// </summary>
        /// <param name="data">The buffer containing binary information of this object.</param>
        /// <returns>The recreated DecodingParametersAuditEntry.</returns>
        public static object RecreateObjectFromBinary(byte[] data)
        {
            // Returns object rather than the entry type, so callers must cast the result.
            return MarshalHelp.ToManaged<DecodingParametersAuditEntry>(data);
        }

        /// <summary>
        /// Formats our audit entry as a friendly string.
        /// </summary>
        /// <returns>Formatted string.</returns>
        public override string ToString()
        {
            // The invariant culture formats the event number the same way on any machine, whatever
            // its locale.
            return string.Format(
                CultureInfo.InvariantCulture,
                "Event id = {0}, parameter = {1}",
                Id,
                Parameters);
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

            // If not a decoding parameters audit entry then not the same
            if (this.GetType() != obj.GetType())
            {
                // Only an exact type match passes. The class is sealed, so this acts the same as
                // an is-test.
                return false;
            }

            // Equality rests only on the stored parameters, compared with DecodingParameters' ==
            // operator.
            DecodingParametersAuditEntry to = (DecodingParametersAuditEntry)obj;

            // Check all our member fields for equality.
            return to.Parameters == this.Parameters;
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>A hash code for the current DecodingParametersAuditEntry.</returns>
        public override int GetHashCode()
        {
            // Id is the same for every entry of this type, so only the parameters change the hash.
            // Equal parameters must give equal hashes, or hashed collections will miss matching
            // entries.
            return Id.GetHashCode() ^
                   this.Parameters.GetHashCode();
        }

		#endregion

		#region Private data

        /// <summary>Size of this structure in bytes.</summary>
        static int binarySize = -1;

		#endregion
    }
}
