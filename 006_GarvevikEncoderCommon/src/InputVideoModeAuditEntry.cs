using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Matrox.Utilities;
using static Garvevik.Common.GarvevikTypes;
using Garvevik.Common;

namespace Garvevik.Encoder.Common
{
    /// <summary>
    /// Audit entry used to log when there is a change in input video mode.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class InputVideoModeAuditEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InputVideoModeAuditEntry"/> class.
        /// </summary>
        public InputVideoModeAuditEntry()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputVideoModeAuditEntry"/> class.
        /// </summary>
        /// <param name="signalPresent">Video signal present.</param>
        /// <param name="videoMode"><see cref="Garvevik.Common.GarvevikTypes.VideoMode"/> to be transported by this <see cref="InputVideoModeAuditEntry"/>.</param>
        public InputVideoModeAuditEntry(bool signalPresent, VideoMode videoMode)
        {
            // Both properties have private setters, so once the entry is built its public members
            // cannot change these values.
            this.SignalPresent = signalPresent;
            this.InputVideoMode = videoMode;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the size in bytes of an <see cref="InputVideoModeAuditEntry"/> instance.
        /// </summary>
        public static int BinarySize
        {
            get
            {
                // A negative value means the size has not been measured yet. Marshal.SizeOf runs
                // once, and later calls return the cached count.
                if (binarySize < 0)
                {
                    binarySize = Marshal.SizeOf(typeof(InputVideoModeAuditEntry));
                }
                return binarySize;
            }
        }

        /// <summary>
        /// Gets the flag indicating whether there is a video signal present.
        /// </summary>
        public bool SignalPresent { get; private set; }

        /// <summary>
        /// Gets the <see cref="Garvevik.Common.GarvevikTypes.VideoMode"/> of this <see cref="InputVideoModeAuditEntry"/>.
        /// </summary>
        public VideoMode InputVideoMode { get; private set; }

        #endregion

        #region Operator overloads

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="value1">Left hand object.</param>
        /// <param name="value2">Right hand object.</param>
        /// <returns><b>true</b> when the specified objects are equal; otherwise, <b>false</b>.</returns>
        public static bool operator ==(InputVideoModeAuditEntry value1, InputVideoModeAuditEntry value2)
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
        public static bool operator !=(InputVideoModeAuditEntry value1, InputVideoModeAuditEntry value2)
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
            return MarshalHelp.ToManaged<InputVideoModeAuditEntry>(data);
        }

        /// <summary>
        /// Returns a string that represents the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            // Invariant culture keeps the text the same on every machine. InputVideoMode is
            // printed through its own ToString.
            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                                 "Event id = {0}, signalPresent = {1} input video mode = {2}",
                                 Id,
                                 SignalPresent,
                                 InputVideoMode);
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
            // Exact type match is required. This class is not sealed, so a derived instance never
            // equals a base instance, even with the same values.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }
            InputVideoModeAuditEntry other = (InputVideoModeAuditEntry)obj;
            // Both values are compared, matching the two values mixed into GetHashCode, so equal
            // entries hash alike.
            return other.SignalPresent == SignalPresent && other.InputVideoMode == this.InputVideoMode;
        }

        /// <summary>
        /// Returns a hash code for this <see cref="InputVideoModeAuditEntry"/>, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </summary>
        /// <returns>Returns an integer value that specifies a hash value for this <see cref="InputVideoModeAuditEntry"/>.</returns>
        public override int GetHashCode()
        {
            // A bool hashes to 1 or 0, so SignalPresent only flips the lowest bit. With a mode
            // hash of 0, true gives 2006 and false gives 2007.
            return Id.GetHashCode() ^ this.SignalPresent.GetHashCode() ^ InputVideoMode.GetHashCode();
        }

        #endregion

        #region Constants

        /// <summary>
        /// Id for audit entries with a <see cref="InputVideoModeAuditEntry"/>.
        /// </summary>
        public const int Id = 2007;

        #endregion

        #region Private fields

        /// <summary>
        /// Static, so not part of the marshalled layout. The layout is the storage behind
        /// SignalPresent and then InputVideoMode, in declaration order. A bool without MarshalAs
        /// takes four bytes, and Pack = 1 adds no padding.
        /// </summary>
        private static int binarySize = -1; // temporary variable to avoid calling the Marshal.SizeOf() method every time a instance is created

        #endregion
    }
}
