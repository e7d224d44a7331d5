using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Matrox.Utilities;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Entry representing video encoding parameters.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class EncodingParametersAuditEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingParametersAuditEntry"/> class.
        /// </summary>
        public EncodingParametersAuditEntry()
        {
            // The default instance holds a fresh EncodingParameters, so Parameters has a value
            // even before one is assigned.
            parameters = new EncodingParameters();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingParametersAuditEntry"/> class.
        /// </summary>
        /// <param name="parameters"><see cref="EncodingParameters"/> to be encapsulated by this <see cref="EncodingParametersAuditEntry"/>.</param>
        public EncodingParametersAuditEntry(EncodingParameters parameters)
        {
            // Goes through the Parameters setter, which assigns the value with no checks.
            Parameters = parameters;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the size in bytes of an <see cref="EncodingParametersAuditEntry"/> instance.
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
                    binarySize = Marshal.SizeOf(typeof(EncodingParametersAuditEntry));
                }
                return binarySize;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EncodingParameters"/> held by this <see cref="EncodingParametersAuditEntry"/>.
        /// </summary>
        public EncodingParameters Parameters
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

        #endregion

        #region Operator overloads

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="value1">Left hand object.</param>
        /// <param name="value2">Right hand object.</param>
        /// <returns><b>true</b> when the specified objects are equal; otherwise, <b>false</b>.</returns>
        public static bool operator ==(EncodingParametersAuditEntry value1, EncodingParametersAuditEntry value2)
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
        public static bool operator !=(EncodingParametersAuditEntry value1, EncodingParametersAuditEntry value2)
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
            return MarshalHelp.ToManaged<EncodingParametersAuditEntry>(data);
        }

        /// <summary>
        /// Returns a string that represents the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            // Invariant culture keeps the text the same on every machine. A null Parameters prints
            // as an empty string.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                 "Event id = {0}, parameter = {1}",
                                 Id,
                                 Parameters);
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
            // another EncodingParametersAuditEntry.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }
            EncodingParametersAuditEntry other = (EncodingParametersAuditEntry)obj;
            return other.Parameters == Parameters;
        }

        /// <summary>
        /// Returns a hash code for this <see cref="EncodingParametersAuditEntry"/>, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </summary>
        /// <returns>Returns an integer value that specifies a hash value for this <see cref="EncodingParametersAuditEntry"/>.</returns>
        public override int GetHashCode()
        {
            // Id is the same for every instance, so XOR with it only shifts the parameter hash.
            // For example, a parameter hash of 0 gives 2003.
            return Id.GetHashCode() ^ Parameters.GetHashCode(); ;
        }

        #endregion

        #region Constants

        /// <summary>
        /// Id for audit entries with a <see cref="EncodingParametersAuditEntry"/>.
        /// </summary>
        public const int Id = 2003;

        #endregion

        #region Private fields

        /// <summary>
        /// Static fields are not part of the marshalled layout, so this cache does not count toward
        /// BinarySize.
        /// </summary>
        private static int binarySize = -1; // temporary variable to avoid calling the Marshal.SizeOf() method every time a instance is created
        /// <summary>
        /// This is the only instance field, so it alone defines the byte layout. Pack = 1 adds no
        /// padding around it.
        /// </summary>
        EncodingParameters parameters; 

        #endregion
    }
}
