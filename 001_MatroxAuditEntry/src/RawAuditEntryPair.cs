namespace Matrox.AuditEntry
{
  using System;

  /// <summary>
  /// Contain a pair of audit header and audit data in their binary (marshaled) form.
  /// </summary>
  [Serializable]
  public sealed class RawAuditEntryPair
  {
    /// <summary>
    /// Initializes a new instance of the RawAuditEntryPair class with the header and event bytes.
    /// </summary>
    /// <param name="headerData">The marshaled AuditEntryHeader</param>
    /// <param name="eventData">The marshaled event data</param>
    public RawAuditEntryPair(Byte[] headerData, Byte[] eventData)
    {
      // Stores the arrays as given; they are not copied.
      this.HeaderData = headerData;
      this.EventData = eventData;
    }

    /// <summary>
    /// Gets or sets the marshaled AuditEntryHeader.
    /// </summary>
    public Byte[] HeaderData { get; set; }

    /// <summary>
    /// Gets or sets the marshaled event data.
    /// </summary>
    public Byte[] EventData { get; set; }
  }
}
