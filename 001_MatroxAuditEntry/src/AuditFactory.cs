namespace Matrox.AuditEntry
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Globalization;
  using System.Linq;
  using Matrox.Utilities;

  /// <summary>
  /// A static class that define Audit Entries
  /// </summary>
  public static class AuditFactory
  {
    /// <summary>
    /// Contains the list of delegate that can be call to retreive managed object,
    /// mapped with the event id.
    /// </summary>
    private static Dictionary<int, RebuildObjectFromBinary> supportedAuditEventsRebuildDelegate = new Dictionary<int, RebuildObjectFromBinary>();

    #region Public methods

    /// <summary>
    /// Registers a delegate for a specific event type
    /// </summary>
    /// <param name="eventId">The event id</param>
    /// <param name="byteToObjectConverter">The delegate associated with the event id</param>
    public static void RegisterEventTypeRebuildDelegate(int eventId, RebuildObjectFromBinary byteToObjectConverter)
    {
      // A second registration for an id is ignored silently; the first delegate stays. The
      // dictionary is shared by all callers and has no lock.
      if (!supportedAuditEventsRebuildDelegate.ContainsKey(eventId))
      {
        supportedAuditEventsRebuildDelegate.Add(eventId, byteToObjectConverter);
      }
    }

    /// <summary>
    /// Removes an eventId and its associated delegate from the supported list
    /// </summary>
    /// <param name="eventId">The eventId to remove</param>
    public static void RemoveEventTypeRebuildDelegate(int eventId)
    {
      supportedAuditEventsRebuildDelegate.Remove(eventId);
    }

    /// <summary>
    /// Removes all registered event ids and delegates
    /// </summary>
    public static void Clear()
    {
      supportedAuditEventsRebuildDelegate.Clear();
    }

    /// <summary>
    /// Retrieve an audit entry pair from binary. We expect the byte data to be the marshaled version of an 
    /// AuditEntryHeader followed by a a marshaled version of the event binary data.
    /// </summary>
    /// <param name="rawAuditPair">A raw AuditEntryPair</param>
    /// <returns>the read audit entry pair</returns>
    public static AuditEntryPair GetManagedPair(RawAuditEntryPair rawAuditPair)
    {
      if (null != rawAuditPair)
      {
        // A header that cannot be unmarshaled, or data with no registered converter, yields null
        // rather than an exception.
        AuditEntryHeader auditHeader = MarshalHelp.ToManaged<AuditEntryHeader>(rawAuditPair.HeaderData);
        if (auditHeader != null)
        {
          object managedData = GetManagedFromBytes(auditHeader, rawAuditPair.EventData);
          if (null != managedData)
          {
            return new AuditEntryPair(auditHeader, managedData);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Retrieve many array of audit entry pairs from binary. We expect the byte data to be the marshaled version of an 
    /// AuditEntryHeader followed by a a marshaled version of the event binary data.
    /// </summary>
    /// <param name="rawAuditPairs">An array of RawAuditEntryPair</param>
    /// <returns>An array of audit entry parent</returns>
    public static AuditEntryPair[] GetManagedPairs(RawAuditEntryPair[] rawAuditPairs)
    {
      List<AuditEntryPair> retVal = new List<AuditEntryPair>();

      // Pairs that cannot be rebuilt are dropped, so the result can be shorter than the input; a
      // null array throws.
      for (int i = 0; i < rawAuditPairs.Length; i++)
      {
        AuditEntryPair a = GetManagedPair(rawAuditPairs[i]);
        if (a != null)
        {
          retVal.Add(a);
        }
      }

      return retVal.ToArray();
    }

    /// <summary>
    /// Retrieve an audit entry from an EventData object from binary.
    /// This method needs an audit header in order to call the specialized version of the rebuild method.
    /// </summary>
    /// <param name="header">The associated audit header</param>
    /// <param name="eventData">The audit Event data object</param>
    /// <returns>A managed class that represents the event data</returns>
    public static object GetManagedFromBytes(AuditEntryHeader header, Byte[] eventData)
    {
      RebuildObjectFromBinary byteToObjectConverter;
      // A null header throws here.
      if (supportedAuditEventsRebuildDelegate.TryGetValue(header.EventId, out byteToObjectConverter))
      {
        if (byteToObjectConverter != null)
        {
          return (object)byteToObjectConverter(eventData);
        }
        else
        {
          // A null delegate is logged as a warning rather than thrown, and the method returns
          // null.
          const string TEMPLATE = "The registered delegate for event id {0} is null";

          // Writing to the event log needs the Application source to be usable by the process.
          EventLog.WriteEntry("Application",
                              string.Format(CultureInfo.InvariantCulture, TEMPLATE, header.EventId),
                              EventLogEntryType.Warning);
        }
      }
      else
      {
        const string TEMPLATE = "Delegate for EventId {0} from device {1} is not registered in AuditFactory";
        EventLog.WriteEntry("Application",
                            string.Format(CultureInfo.InvariantCulture, TEMPLATE, header.EventId, header.DeviceSerialNumber),
                            EventLogEntryType.Warning);        
      }

      return null;
    }
    #endregion
  }
}
