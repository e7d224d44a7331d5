namespace Matrox.AuditEntry
{
  using System;
  using System.Globalization;

  /// <summary>
  /// Contain a pair of audit header and audit data.
  /// </summary>
  [Serializable]
  public sealed class AuditEntryPair
  {
    #region Variable declarations

    /// <summary>
    /// Store the header of the pair
    /// </summary>
    private AuditEntryHeader header;

    /// <summary>
    /// Store the actual data of the pair
    /// </summary>
    private object data;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the AuditEntryPair class.
    /// </summary>
    public AuditEntryPair()
    {
    }

    /// <summary>
    /// Initializes a new instance of the AuditEntryPair class with the AuditEntryHeader and the data.
    /// </summary>
    /// <param name="header">The AuditEntryHeader</param>
    /// <param name="data">The data.</param>
    public AuditEntryPair(AuditEntryHeader header, object data)
    {
      // Stores references as given; the header and data are not copied.
      this.header = header;
      this.data = data;
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the AuditEntryHeader object.
    /// </summary>
    public AuditEntryHeader Header
    {
      get
      {
        return this.header;
      }

      set
      {
        this.header = value;
      }
    }

    /// <summary>
    /// Gets or sets the event data.
    /// </summary>
    public object EventData
    {
      get
      {
        return this.data;
      }

      set
      {
        this.data = value;
      }
    }
    #endregion

    #region Static constructors

    /// <summary>
    /// Create an audit entry from its parameter
    /// </summary>
    /// <param name="id">The event id</param>
    /// <param name="dataSize">The data size</param>
    /// <param name="data">The event specific data</param>
    /// <returns>An expected pair</returns>
    public static AuditEntryPair Create(int id, int dataSize, object data)
    {
      AuditEntryPair pair = new AuditEntryPair();

      // Timestamp is the current local time and the serial number is empty.
      pair.Header = new AuditEntryHeader(id, DateTime.Now);
      pair.Header.EventBinaryDataSize = dataSize;

      pair.EventData = data; 

      return pair;
    }

    #endregion

    #region Operators

    /// <summary>
    /// Compares the two instances of Common Audit Pair to see if they are the same.
    /// </summary>
    /// <param name="value1">The first instance to compare</param>
    /// <param name="value2">The second instance to compare</param>
    /// <returns>True if the status is the same; False otherwise</returns>
    public static bool operator ==(AuditEntryPair value1, AuditEntryPair value2)
    {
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
    /// Compares the two instances of Common Audit Pair to see if they are different.
    /// </summary>
    /// <param name="value1">The first instance to compare</param>
    /// <param name="value2">The second instance to compare</param>
    /// <returns>True if the status is different; False otherwise</returns>
    public static bool operator !=(AuditEntryPair value1, AuditEntryPair value2)
    {
      return !(value1 == value2);
    }
    #endregion

    /// <summary>
    /// Creates and returns a string representation of AuditEntryPair.
    /// </summary>
    /// <returns>A string representation of the pair.</returns>
    public override string ToString()
    {
      string headerString = string.Empty;
      string dataString = string.Empty;

      if (this.header != null)
      {
        headerString = this.header.ToString();
      }

      if (this.data != null)
      {
        dataString = this.data.ToString();
      }

      return string.Format(CultureInfo.InvariantCulture, "Header: {0} \nAudit entry: {1}", headerString, dataString);
    }

    #region Public methods
    /// <summary>
    /// Checks if the current AuditEntryPair is the same as the given AuditEntryPair.
    /// </summary>
    /// <param name="obj">The instance to compare</param>
    /// <returns>True if object are equal; False otherwise.</returns>
    public override bool Equals(object obj)
    {
      if ((null == obj) || (this.GetType() != obj.GetType()))
      {
        return false;
      }

      AuditEntryPair compare = (AuditEntryPair)obj;

      // Members are compared pairwise; a null member only equals a null member.
      if ((compare.Header != null) && (compare.EventData != null) && (this.Header != null) && (this.EventData != null))
      {
        return compare.Header.Equals(this.Header) && compare.EventData.Equals(this.EventData);
      }
      else
      {
        return object.Equals(compare.Header, this.Header) && object.Equals(compare.EventData, this.EventData);
      }
    }

    /// <summary>
    /// Must be overridden when the Equals is overridden
    /// </summary>
    /// <returns>A hash code for the object</returns>
    public override int GetHashCode()
    {
      // Based on ToString, which depends on the data's ToString, so data types that override
      // Equals need a matching ToString.
      return this.ToString().GetHashCode();
    }
    #endregion
  }
}
