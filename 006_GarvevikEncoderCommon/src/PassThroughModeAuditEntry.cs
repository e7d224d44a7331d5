using System;
using System.Linq;
using System.Text;
using Matrox.Utilities;
using System.Runtime.InteropServices;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Audit entry used to log when there is a change in pass-through mode.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class PassThroughModeAuditEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PassThroughModeAuditEntry"/> class.
        /// </summary>
        public PassThroughModeAuditEntry()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PassThroughModeAuditEntry"/> class.
        /// </summary>
        /// <param name="newPassThroughModeEnabled">The new pass-through state to be transported by this <see cref="PassThroughModeAuditEntry"/>instance.</param> 
        /// <param name="oldPassThroughModeEnabled">The previous pass-through state to be transported by this <see cref="PassThroughModeAuditEntry"/>instance.</param>
        public PassThroughModeAuditEntry(bool newPassThroughModeEnabled, bool oldPassThroughModeEnabled)
        {
            // The constructor takes the new state first and the previous state second. Swapping
            // the arguments still gives a valid entry, but it records the change in reverse.
            this.NewPassThroughModeEnabled = newPassThroughModeEnabled;
            this.OldPassThroughModeEnabled = oldPassThroughModeEnabled;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the size in bytes of a <see cref="PassThroughModeAuditEntry"/> instance.
        /// </summary>
        public static int BinarySize
        {
            get
            {
                // A negative value means the size has not been measured yet. Marshal.SizeOf runs
                // once, and later calls return the cached count.
                if (binarySize < 0)
                {
                    // There are two four-byte BOOL fields and no padding under Pack = 1, so this
                    // measures 8 bytes.
                    binarySize = Marshal.SizeOf(typeof(PassThroughModeAuditEntry));
                }
                return binarySize;
            }
        }

        /// <summary>
        /// Gets or sets the new pass-through state held by this <see cref="PassThroughModeAuditEntry"/>.
        /// </summary>
        public bool NewPassThroughModeEnabled
        {
            get
            {
                return newPassThroughModeEnabled;
            }
            set
            {
                newPassThroughModeEnabled = value;
            }
        }
        /// <summary>
        /// Gets or sets the previous pass-through state held by this <see cref="PassThroughModeAuditEntry"/>.
        /// </summary>
        public bool OldPassThroughModeEnabled
        {
            get
            {
                return oldPassThroughModeEnabled;
            }
            set
            {
                oldPassThroughModeEnabled = value;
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
        public static bool operator ==(PassThroughModeAuditEntry value1, PassThroughModeAuditEntry value2)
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
        public static bool operator !=(PassThroughModeAuditEntry value1, PassThroughModeAuditEntry value2)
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
            return MarshalHelp.ToManaged<PassThroughModeAuditEntry>(data);
        }

        /// <summary>
        /// Returns a string that represents the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            // Unlike the other entries, this text spans three lines and leaves out the Id. The
            // states print as True or False.
            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                                 "Pass-through mode enabled state changed.\n" +
                                 "\tNew pass-through mode = {0}\n" +
                                 "\tPrevious pass-through mode = {1}",
                                 NewPassThroughModeEnabled,
                                 OldPassThroughModeEnabled);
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
            // Exact type match is required. Because this class is sealed, that means another
            // PassThroughModeAuditEntry.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }
            PassThroughModeAuditEntry other = (PassThroughModeAuditEntry)obj;
            // Both flags must match. A change from false to true is a different entry from a
            // change from true to false.
            return other.NewPassThroughModeEnabled == NewPassThroughModeEnabled && other.OldPassThroughModeEnabled == OldPassThroughModeEnabled;
        }

        /// <summary>
        /// Returns a hash code for this <see cref="PassThroughModeAuditEntry"/>, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </summary>
        /// <returns>Returns an integer value that specifies a hash value for this <see cref="PassThroughModeAuditEntry"/>.</returns>
        public override int GetHashCode()
        {
            // A bool hashes to 1 or 0, so the two flags cancel when they are equal. (true, true)
            // and (false, false) both give 2006, and either mixed pair gives 2007. Entries that
            // are equal still always hash alike.
            return Id.GetHashCode() ^ this.oldPassThroughModeEnabled.GetHashCode() ^ this.newPassThroughModeEnabled.GetHashCode();
        }

        #endregion

        #region Constants

        /// <summary>
        /// Id for audit entries with a <see cref="PassThroughModeAuditEntry"/>.
        /// </summary>
        public const int Id = 2006;

        #endregion

        #region Private fields

        /// <summary>
        /// Static fields are not part of the marshalled layout, so this cache does not count toward
        /// BinarySize.
        /// </summary>
        private static int binarySize = -1; // temporary variable to avoid calling the Marshal.SizeOf() method every time a instance is created
        /// <summary>
        /// UnmanagedType.Bool stores each flag as a four-byte value, zero for false and nonzero for
        /// true. Declaration order, new then old, is also the byte order.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        private bool newPassThroughModeEnabled;
        [MarshalAs(UnmanagedType.Bool)]
        private bool oldPassThroughModeEnabled;

        #endregion
    }
}
