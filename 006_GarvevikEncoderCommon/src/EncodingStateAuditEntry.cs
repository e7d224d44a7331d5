using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Matrox.Utilities;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Audit entry used to log encoding state changes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class EncodingStateAuditEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingStateAuditEntry"/> class.
        /// </summary>
        public EncodingStateAuditEntry()
        {
            // A blank entry starts as Initializing with an empty Address, so Address holds a
            // string rather than null.
            State = EncoderState.Initializing;
            Address = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingStateAuditEntry"/> class.
        /// </summary>
        /// <param name="state"><see cref="EncoderState"/> to be encapsulated by this <see cref="EncodingStateAuditEntry"/>.</param>
        public EncodingStateAuditEntry(EncoderState state)
        {
            State = state;
            Address = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EncodingStateAuditEntry"/> class.
        /// </summary>
        /// <param name="state"><see cref="EncoderState"/> to be encapsulated by this <see cref="EncodingStateAuditEntry"/>.</param>
        /// <param name="address">Address the encoder instance is listening to.</param>
        public EncodingStateAuditEntry(EncoderState state, string address)
        {
            State = state;
            // Address is stored as given. When marshalled it goes into a fixed 128-character
            // buffer, so longer values are cut to fit.
            Address = address;
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets the size in bytes of an <see cref="EncodingStateAuditEntry"/> instance.
        /// </summary>
        public static int BinarySize
        {
            get
            {
                // A negative value means the size has not been measured yet. Marshal.SizeOf runs
                // once, and later calls return the cached count.
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(EncodingStateAuditEntry));
                }
                return binarySize;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EncoderState"/> held by this <see cref="EncodingStateAuditEntry"/>.
        /// </summary>
        public EncoderState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        /// <summary>
        /// Gets or sets the address that the Encoder is listening to.
        /// </summary>
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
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
        public static bool operator ==(EncodingStateAuditEntry value1, EncodingStateAuditEntry value2)
        {
            // This also covers both sides being null. The casts to object below avoid calling this
            // operator again.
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
        public static bool operator !=(EncodingStateAuditEntry value1, EncodingStateAuditEntry value2)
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
            return MarshalHelp.ToManaged<EncodingStateAuditEntry>(data);
        }

        /// <summary>
        /// Returns a string that represents the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            // Only the state is printed; Address and Id are left out of the text.
            return State.ToString();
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
            // another EncodingStateAuditEntry.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            EncodingStateAuditEntry other = (EncodingStateAuditEntry)obj;
            
            // Addresses are compared ordinally and ignore case, so "Host" and "HOST" match.
            // string.Compare treats two null addresses as equal.
            return other.State == this.State && string.Compare(other.Address, this.Address, StringComparison.OrdinalIgnoreCase) == 0;
                   
        }

        /// <summary>
        /// Returns a hash code for this <see cref="EncodingStateAuditEntry"/>, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </summary>
        /// <returns>Returns an integer value that specifies a hash value for this <see cref="EncodingStateAuditEntry"/>.</returns>
        public override int GetHashCode()
        {
            // Id 2001 is the same for every instance, so it only shifts the combined hash of State
            // and Address.
            return Id.GetHashCode() ^ this.State.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.Address);
        }

        #endregion

        #region Constants

        /// <summary>
        /// Id for audit entries with a <see cref="EncodingStateAuditEntry"/>.
        /// </summary>
        public const int Id = 2001;

        #endregion

        #region Private fields

        /// <summary>
        /// Static fields are not part of the marshalled layout, so this cache does not count toward
        /// BinarySize.
        /// </summary>
        private static int binarySize = -1; // temporary variable to avoid calling the Marshal.SizeOf() method every time a instance is created
        /// <summary>
        /// State comes first in the byte layout, followed directly by the address buffer, since
        /// Pack = 1 adds no padding.
        /// </summary>
        EncoderState state;
        /// <summary>
        /// ByValTStr embeds the text as a fixed 128-character buffer inside the entry. With the
        /// default ANSI character set this is 128 bytes. One position holds the terminating null,
        /// so at most 127 characters survive a round trip through bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        string address; 

        #endregion
    }
}
