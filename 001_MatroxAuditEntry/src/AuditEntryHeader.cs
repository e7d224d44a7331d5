namespace Matrox.AuditEntry
{
  using System;
  using System.Globalization;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Text;

  /// <summary>
  /// Describes the information about the event.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public sealed class AuditEntryHeader
  {
    /// <summary>
    /// Save Event ID Number
    /// </summary>
    private int eventId;

    /// <summary>
    /// Save Event Binary Size
    /// </summary>
    private int eventBinaryDataSize;

    /// <summary>
    /// Save Event Timestamp
    /// </summary>
    private long timestamp;

    /// <summary>
    /// Save Device Serial Number
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    private string deviceSerialNumber;

    /// <summary>
    /// Binary size (cached for performance)
    /// </summary>
    private static int binarySize = -1;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the AuditEntryHeader class.
    /// </summary>
    public AuditEntryHeader()
    {
    }

    /// <summary>
    /// Initializes a new instance of the AuditEntryHeader class with the eventId.
    /// </summary>
    /// <param name="eventId">EventId</param>
    public AuditEntryHeader(int eventId)
      : this()
    {
      // Timestamp stays 0 and serial number null with this constructor.
      this.EventId = eventId;
    }

    /// <summary>
    /// Initializes a new instance of the AuditEntryHeader class with the eventId and the time it occurred.
    /// </summary>
    /// <param name="eventId">EventId</param>
    /// <param name="timestamp">Time it occurred</param>
    public AuditEntryHeader(int eventId, DateTime timestamp)
      : this(eventId, timestamp, string.Empty)
    {
    }

    /// <summary>
    /// Initializes a new instance of the AuditEntryHeader class with the eventId and the device serial number.
    /// </summary>
    /// <param name="eventId">EventId</param>
    /// <param name="deviceSerialNumber">Device serial number</param>
    public AuditEntryHeader(int eventId, string deviceSerialNumber)
    {
      this.EventId = eventId;
      // Uses local time ticks, not UTC.
      this.Timestamp = DateTime.Now.Ticks;
      this.DeviceSerialNumber = deviceSerialNumber;
    }

    /// <summary>
    /// Initializes a new instance of the AuditEntryHeader class with the eventId, the time it occurred, and the device serial number.
    /// </summary>
    /// <param name="eventId">EventId</param>
    /// <param name="timestamp">Time it occured</param>
    /// <param name="deviceSerialNumber">Device serial number</param>
    public AuditEntryHeader(int eventId, DateTime timestamp, string deviceSerialNumber)
    {
      this.EventId = eventId;
      this.Timestamp = timestamp.Ticks;
      this.DeviceSerialNumber = deviceSerialNumber;
    }

    /// <summary>
    /// Initializes a new instance of the AuditEntryHeader class with the eventId, the event Binary Data Size, the time it occurred and the device serial number.
    /// </summary>
    /// <param name="eventId">EventId</param>
    /// <param name="eventBinaryDataSize">The Smallest Event Binary Data Size</param>
    /// <param name="timestamp">Time it occured</param>
    /// <param name="deviceSerialNumber">Device serial number</param>
    public AuditEntryHeader(int eventId, int eventBinaryDataSize, DateTime timestamp, string deviceSerialNumber)
    {
      this.EventId = eventId;
      this.EventBinaryDataSize = eventBinaryDataSize;
      this.Timestamp = timestamp.Ticks;
      this.DeviceSerialNumber = deviceSerialNumber;
    }

    #endregion

    /// <summary>
    /// Gets the size of this class in memory
    /// </summary>
    public static int BinarySize
    {
      get
      {
        // Computed once and reused; the layout is sequential with Pack 1, so the value is fixed
        // for the type.
        if (AuditEntryHeader.binarySize < 0)
        {
          AuditEntryHeader.binarySize = Marshal.SizeOf(typeof(AuditEntryHeader));
        }

        return AuditEntryHeader.binarySize;
      }
    }

    #region Public properties

    /// <summary>
    /// Gets or sets the event Id.
    /// </summary>
    public int EventId
    {
      get
      {
        return this.eventId;
      }

      set
      {
        this.eventId = value;
      }
    }

    /// <summary>
    /// Gets or sets the binary data Size.
    /// </summary>
    public int EventBinaryDataSize
    {
      get
      {
        return this.eventBinaryDataSize;
      }

      set
      {
        this.eventBinaryDataSize = value;
      }
    }

    /// <summary>
    /// Gets or sets the time it occurred.
    /// </summary>
    public long Timestamp
    {
      get
      {
        return this.timestamp;
      }

      set
      {
        this.timestamp = value;
      }
    }

    /// <summary>
    /// Gets or sets the device serial number.
    /// </summary>
    public string DeviceSerialNumber
    {
      get
      {
        return this.deviceSerialNumber;
      }

      set
      {
        this.deviceSerialNumber = value;
      }
    }

    #endregion

    #region Operator

    /// <summary>
    /// Compares the two instances of Common Audit Header to see if they are the same.
    /// </summary>
    /// <param name="value1">The first instance to compare</param>
    /// <param name="value2">The second instance to compare</param>
    /// <returns>True if the status is the same; False otherwise</returns>
    public static bool operator ==(AuditEntryHeader value1, AuditEntryHeader value2)
    {
      // Casting to object avoids recursing into this operator when checking for null.
      if (object.ReferenceEquals(value1, value2))
      {
        return true;
      }
      else if (((object)value1 == null) || ((object)value2 == null))
      {
        return false;
      }
      else
      {
        return value1.Equals(value2);
      }
    }

    /// <summary>
    /// Compares the two instances of Common Audit Header to see if they are different.
    /// </summary>
    /// <param name="value1">The first instance to compare</param>
    /// <param name="value2">The second instance to compare</param>
    /// <returns>True if the status is different; False otherwise</returns>
    public static bool operator !=(AuditEntryHeader value1, AuditEntryHeader value2)
    {
      return !(value1 == value2);
    }
    #endregion

    /// <summary>
    /// Parse a given byte array and get its event id
    /// </summary>
    /// <param name="data">The byte array that should be part of the AuditEventHeader</param>
    /// <returns>Returns the associated event Id</returns>
    public static int ParseEventId(Byte[] data)
    {
      if (data != null)
      {
        // Offsets follow the sequential packed layout: event id at 0, data size at 4, timestamp at
        // 8, serial number at 16 for 16 bytes.
        return BitConverter.ToInt32(data, 0);
      }

      return -1;
    }

    /// <summary>
    /// Parse a given byte array and get its event binary data size
    /// </summary>
    /// <param name="data">The byte array that should be part of the AuditEventHeader</param>
    /// <returns>Returns the associated event binary data size</returns>
    public static int ParseEventBinaryDataSize(Byte[] data)
    {
      if (data != null)
      {
        return BitConverter.ToInt32(data, 4);
      }

      return -1;
    }

    /// <summary>
    /// Parse a given byte array and get its timestamp.
    /// </summary>
    /// <param name="data">The byte array that should be part of the AuditEventHeader</param>
    /// <returns>Returns the associated timestamp</returns>
    public static long ParseTimestamp(Byte[] data)
    {
      if (data != null)
      {
        return BitConverter.ToInt64(data, 8);
      }

      // -1 signals null input; a short array throws instead.
      return -1;
    }

    /// <summary>
    /// Parse a given byte array and get its serial number.
    /// </summary>
    /// <param name="data">The byte array that should be part of the AuditEventHeader</param>
    /// <returns>Returns the associated device serial number</returns>
    public static string ParseSerialNumber(Byte[] data)
    {
      if (data != null)
      {
        // The serial number field is padded with NUL characters, which are trimmed off.
        return Encoding.ASCII.GetString(data, 16, 16).Trim(new char[] { '\0' });
      }

      return string.Empty;
    }

    /// <summary>
    /// Parse the event log from a given stream to get its event id
    /// </summary>
    /// <param name="stream">The stream that should be part of the AuditEventHeader</param>
    /// <returns>Returns the associated event Id</returns>
    public static int ParseEventId(Stream stream)
    {
      // Disposing the reader also closes the stream passed in.
      using (BinaryReader reader = new BinaryReader(stream))
      {
        return AuditEntryHeader.ParseEventId(reader);
      }
    }

    /// <summary>
    /// Parse the event log from a given binary reader to get its event id
    /// </summary>
    /// <param name="reader">The binary reader that should be part of the AuditEventHeader</param>
    /// <returns>Returns the associated event Id</returns>
    public static int ParseEventId(BinaryReader reader)
    {
      long old = reader.BaseStream.Position;
      int id = reader.ReadInt32();
      // Restores the position so the caller can still read the full header from the start.
      reader.BaseStream.Position = old;
      return id;
    }

    /// <summary>
    /// Creates and returns a string representation of AuditEntryHeader.
    /// </summary>
    /// <returns>A string representation of the message</returns>
    public override string ToString() 
    {
      DateTime logTime = new DateTime(this.Timestamp);
      return string.Format(
        CultureInfo.InvariantCulture,
        "Timestamp = {0}\nEvent ID = {1}\nSerial number = {2}",
        logTime.ToString(),
        this.EventId,
        this.DeviceSerialNumber);
    }

    /// <summary>
    /// Checks if the current AuditEntryHeader is the same as the given AuditEntryHeader.
    /// </summary>
    /// <param name="obj">The instance to compare</param>
    /// <returns>True if object are equal; False otherwise.</returns>
    public override bool Equals(object obj)
    {
      if ((null == obj) || (this.GetType() != obj.GetType()))
      {
        return false;
      }

      AuditEntryHeader compare = (AuditEntryHeader)obj;

      // EventBinaryDataSize is not part of equality.
      return ((compare.Timestamp == this.Timestamp) && (compare.EventId == this.EventId) && (compare.DeviceSerialNumber == this.DeviceSerialNumber));
    }

    /// <summary>
    /// Must be overridden when the Equals is overridden
    /// </summary>
    /// <returns>A hash code for the object</returns>
    public override int GetHashCode()
    {
      // Derived from ToString, which uses timestamp, event id and serial number, so equal headers
      // hash alike.
      return this.ToString().GetHashCode();
    }
  }
}
