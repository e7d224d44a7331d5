namespace Matrox.AuditEntry
{
  using System;
  using System.Collections.ObjectModel;
  using Matrox.Utilities;

  /// <summary>
  /// Manage data storage for AuditServer
  /// </summary>
  public sealed class AuditEventStorageManager : IDisposable
  {
    /// <summary>
    /// The memory data ring (used to retrieve old data if needed)
    /// </summary>
    private MemoryDataRing memoryDataRing;

    /// <summary>
    /// The LogFile writer
    /// </summary>
    private LogFileWriter writer;

    /// <summary>
    /// a database to insert new data in
    /// </summary>
    private FileDatabase fileDatabase;

    /// <summary>
    /// The disposed flag
    /// </summary>
    private bool disposed;

    /// <summary>
    /// Constructor
    /// </summary>
    public AuditEventStorageManager()
    {
    }

    /// <summary>
    /// Event called after a SaveEvent of the service API
    /// </summary>
    public event EventHandler<AuditEventStorageManagerEventArgs> NewAuditEvent;

    /// <summary>
    /// Gets or sets a value indicating whether to use memory database
    /// </summary>
    private bool UseMemoryDataRing { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use log file
    /// </summary>
    private bool UseLogFile { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use File database
    /// </summary>
    private bool UseFileDatabase { get; set; }

    #region Configure

    #region Memory database

    /// <summary>
    /// Enable the memory database
    /// </summary>
    /// <param name="memoryDatabaseSize">max number of elements in database</param>
    public void EnableMemoryDatabase(int memoryDatabaseSize)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      // Define new memory data ring
      this.UseMemoryDataRing = true;
      // Replaces any existing ring, so previously held records are dropped.
      this.memoryDataRing = new MemoryDataRing(memoryDatabaseSize);
    }

    /// <summary>
    /// Disable the memory database
    /// </summary>
    public void DisableMemoryDatabase()
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      // Do not use the memory database any more
      this.UseMemoryDataRing = false;

      // Release the memory data ring
      if (this.memoryDataRing != null)
      {
        // The ring holds no unmanaged resources, so dropping the reference is enough.
        this.memoryDataRing = null;
      }
    }

    /// <summary>
    /// Init the memory database with the specified log file
    /// </summary>
    /// <param name="logFilePath">The log file to use</param>
    public void InitDatabaseFromLogFile(string logFilePath)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      if (string.IsNullOrWhiteSpace(logFilePath))
      {
        throw new ArgumentNullException("logFilePath");
      }

      // Does nothing unless the memory database was enabled first.
      if (this.UseMemoryDataRing && this.memoryDataRing != null)
      {
        this.memoryDataRing.InitFromLogFile(logFilePath);
      }
    }

    #endregion

    #region Database configuration

    /// <summary>
    /// Enable the feature to store events in a file persistent database
    /// </summary>
    /// <param name="filePath">Path where to find file database</param>
    /// <param name="exportTimeSpan">The timespan when we force exporting events</param>
    /// <param name="exportCountThreshold">The number of events needed to automatically export</param>
    public void EnableFileDatabase(string filePath, TimeSpan exportTimeSpan, int exportCountThreshold)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      this.UseFileDatabase = true;
      // Replaces the existing database without closing or disposing it.
      this.fileDatabase = new FileDatabase(filePath, exportTimeSpan, exportCountThreshold);
    }

    /// <summary>
    /// Enable the feature to store events in a file persistent database
    /// </summary>
    /// <param name="filePath">Path where to find file database</param>
    /// <param name="exportTimeSpan">The time span for the database exportation</param>
    public void EnableFileDatabase(string filePath, TimeSpan exportTimeSpan)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      this.UseFileDatabase = true;
      this.fileDatabase = new FileDatabase(filePath, exportTimeSpan);
    }

    /// <summary>
    /// Enable the feature to store events in a file persistent database
    /// </summary>
    /// <param name="filePath">Path where to find file database</param>
    /// <param name="exportCountThreshold">The number of events that will trigger database exportation</param>
    public void EnableFileDatabase(string filePath, int exportCountThreshold)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      this.UseFileDatabase = true;
      this.fileDatabase = new FileDatabase(filePath, exportCountThreshold);
    }

    /// <summary>
    /// Enable the feature to store events in a file persistent database
    /// </summary>
    /// <param name="filePath">Path where to find file database</param>
    public void EnableFileDatabase(string filePath)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      this.UseFileDatabase = true;
      this.fileDatabase = new FileDatabase(filePath);
    }

    /// <summary>
    /// Disable FileDatabase
    /// </summary>
    public void DisableFileDatabase()
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      this.UseFileDatabase = false;

      if (this.fileDatabase != null)
      {
        // Closed with true before disposal; the flag's meaning is not stated by FileDatabase's
        // shown members.
        this.fileDatabase.Close(true);
        this.fileDatabase.Dispose();
        this.fileDatabase = null;
      }
    }

    #endregion

    #region Log file configuration

    /// <summary>
    /// Enable the feature to store events in a log file
    /// </summary>
    /// <param name="logFilePath">File path where logs will be saved</param>
    /// <param name="logFileMaxSize">Size of the each log file we will save</param>
    /// <param name="numberOfChunks">Number of log file chunks</param>
    public void EnableLogFile(string logFilePath, long logFileMaxSize, short numberOfChunks)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      if (string.IsNullOrWhiteSpace(logFilePath))
      {
        throw new ArgumentNullException("logFilePath");
      }

      this.UseLogFile = true;
      // Replaces any existing writer without disposing it.
      this.writer = new LogFileWriter(logFilePath, logFileMaxSize, numberOfChunks);
    }

    /// <summary>
    /// Disable LogFile
    /// </summary>
    public void DisableLogFile()
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      this.UseLogFile = false;
      if (this.writer != null)
      {
        this.writer.Dispose();
        this.writer = null;
      }
    }
    #endregion

    #endregion

    /// <summary>
    /// This method is called when a new audit event has been successfully saved to the Audit Service.
    /// <para>This will trigger the NewAuditEvent of other observers.</para>
    /// </summary>
    /// <param name="pairs">An array of AuditEntryPairs</param>
    public void SavedEvent(AuditEntryPair[] pairs)
    {
      // Each pair is stored before any subscriber is notified, and a disposed manager throws on
      // the first pair; a null array throws here.
      foreach (AuditEntryPair pair in pairs)
      {
        SavedEventPrivate(pair);
      }

      // Trigger event
      this.OnSavedEvent(pairs);
    }

    /// <summary>
    /// This method is called when a new audit event has been successfully saved to the Audit Service.
    /// <para>This will trigger the NewAuditEvent of other observers.</para>
    /// </summary>
    /// <param name="pair">An AuditEntryPair</param>
    public void SavedEvent(AuditEntryPair pair)
    {
      this.SavedEventPrivate(pair);

      // Trigger event
      AuditEntryPair[] array = new AuditEntryPair[1];
      array[0] = pair;
      // Subscribers always receive an array, even for a single pair.
      this.OnSavedEvent(array);
    }
    
    /// <summary>
    /// Retrieve audit events from configured Storage
    /// </summary>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="databaseType">Type of database to use when searching for events</param>
    /// <returns>an array of audit entries</returns>
    public RawAuditEntryPair[] GetDataSince(long timestamp, DataStorageType databaseType)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      // Disabling a store nulls its field, so queries against it return an empty array instead of
      // throwing; an unknown type also returns empty.
      if (databaseType == DataStorageType.File)
      {
        if (this.fileDatabase != null)
        {
          return this.fileDatabase.GetDataSince(timestamp);
        }
      }
      else if (databaseType == DataStorageType.Memory)
      {
        if (this.memoryDataRing != null)
        {
          return this.memoryDataRing.GetDataSince(timestamp);
        }
      }

      return new RawAuditEntryPair[0];
    }

    /// <summary>
    /// Retrieve audit events from configured Storage
    /// </summary>
    /// <param name="timestampBegin">The timestamp for the beginning of the search</param>
    /// <param name="timestampEnd">The timestamp for the end of the search</param>
    /// <param name="databaseType">Type of database to use when searching for events</param>
    /// <returns>an array of audit entries</returns>
    public RawAuditEntryPair[] GetDataFromInterval(long timestampBegin, long timestampEnd, DataStorageType databaseType)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      if (databaseType == DataStorageType.File)
      {
        if (this.fileDatabase != null)
        {
          return this.fileDatabase.GetDataFromInterval(timestampBegin, timestampEnd);
        }
      }
      else if (databaseType == DataStorageType.Memory)
      {
        if (this.memoryDataRing != null)
        {
          return this.memoryDataRing.GetDataFromInterval(timestampBegin, timestampEnd);
        }
      }

      return new RawAuditEntryPair[0];
    }

    /// <summary>
    /// Retrieve audit events from configured Storage
    /// </summary>
    /// <param name="databaseType">Type of database to use when searching for the event</param>
    /// <returns>an audit entry</returns>
    public RawAuditEntryPair GetLastData(DataStorageType databaseType)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      if (databaseType == DataStorageType.File)
      {
        if (this.fileDatabase != null)
        {
          return this.fileDatabase.RetrieveLastData();
        }
      }
      else if (databaseType == DataStorageType.Memory)
      {
        if (this.memoryDataRing != null)
        {
          return this.memoryDataRing.RetrieveLastData();
        }
      }

      return null;
    }

    /// <summary>
    /// Retrieve the last data from a specific device located in the file database
    /// </summary>
    /// <param name="deviceNumber">The serial number of the device we want to retrieve</param>
    /// <returns>The data (if available)</returns>
    public RawAuditEntryPair GetLastData(string deviceNumber) 
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      if (this.fileDatabase != null)
      {
        // Queries the file database whether or not UseFileDatabase is set, as long as the object
        // exists.
        return this.fileDatabase.RetrieveLastData(deviceNumber);
      }

      return null;
    }

    /// <summary>
    /// Retrieve all data for a specific device from the file database (can be heavy)
    /// </summary>
    /// <param name="serialNumber">The serial number of the device we want to retrieve</param>
    /// <returns>The pairs associated to the device</returns>
    public RawAuditEntryPair[] GetDataFromFileDatabaseForDevice(string serialNumber)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      if (this.fileDatabase != null)
      {
        return this.fileDatabase.GetDataForDevice(serialNumber);
      }

      return new RawAuditEntryPair[0];
    }

    /// <summary>
    /// Dispose used ressources
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose used ressources
    /// </summary>
    /// <param name="disposing">If we are calling dispose ourself</param>
    private void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        if (disposing)
        {
          // Only the writer and the file database are disposed; the ring needs just its reference
          // cleared.
          if (this.memoryDataRing != null)
          {
            this.memoryDataRing = null;
          }

          if (this.writer != null)
          {
            this.writer.Dispose();
            this.writer = null;
          }

          if (this.fileDatabase != null)
          {
            this.fileDatabase.Dispose();
            this.fileDatabase = null;
          }
        }

        this.disposed = true;
      }
    }

    /// <summary>
    /// This method is called when a new audit event has been successfully saved to the Audit Service.
    /// <para>This will trigger the NewAuditEvent of other observers.</para>
    /// </summary>
    /// <param name="pair">An AuditEntryPair</param>
    private void SavedEventPrivate(AuditEntryPair pair)
    {
      if (this.disposed)
      {
        throw new ObjectDisposedException("AuditEventStorageManager");
      }

      // Nothing to save
      if ((!this.UseMemoryDataRing) && (!this.UseLogFile) && (!this.UseFileDatabase))
      {
        return;
      }

      // Marshaled once and shared by all three stores, so each store receives the same arrays.
      Byte[] headerBinary = MarshalHelp.FromManaged(pair.Header);
      Byte[] eventBinary = MarshalHelp.FromManaged((pair.EventData as object));

      // Log file
      if (this.UseLogFile && this.writer != null)
      {
        this.writer.AddToLog(headerBinary, eventBinary);

        short ci = this.writer.CurrentLogIndex;
      }

      // Memory/File database
      if (this.UseMemoryDataRing && this.memoryDataRing != null)
      {
        // The header's own timestamp is the ring key, so entries with client-set times can arrive
        // out of order.
        this.memoryDataRing.InsertData(pair.Header.Timestamp, headerBinary, eventBinary);
      }

      if (this.UseFileDatabase && this.fileDatabase != null)
      {
        this.fileDatabase.InsertData(pair.Header.Timestamp, pair.Header.DeviceSerialNumber, headerBinary, eventBinary);
      }
    }

    /// <summary>
    /// Trigger the OnSavedEvent.
    /// <para>Check <see cref="http://msdn.microsoft.com/en-us/library/vstudio/w369ty8x.aspx">Handling an event</see> for details.</para>
    /// </summary>
    /// <param name="pairs">An AuditEntryPairs that are being saved</param>
    private void OnSavedEvent(AuditEntryPair[] pairs)
    {
      // Write to a temporary variable to be thread safe
      EventHandler<AuditEventStorageManagerEventArgs> temp = this.NewAuditEvent;
      if (temp != null)
      {
        // If there are any subscribers of this event, call all of them.
        Collection<Delegate> deadOnes = new Collection<Delegate>();
        // Handlers are called one at a time so a failing remote subscriber does not stop the
        // others.
        foreach (EventHandler<AuditEventStorageManagerEventArgs> ev in temp.GetInvocationList())
        {
          try
          {
            // A new args object per subscriber, though all of them wrap the same pairs array.
            ev(this, new AuditEventStorageManagerEventArgs(pairs));
          }
          catch (System.Runtime.Remoting.RemotingException)
          {
            // Only remoting failures drop a subscriber; any other exception propagates and skips
            // the remaining handlers and the cleanup.
            deadOnes.Add(ev);
          }
        }

        // Removed after the loop so the invocation list is not changed while being walked.
        foreach (EventHandler<AuditEventStorageManagerEventArgs> deadOne in deadOnes)
        {
          this.NewAuditEvent -= deadOne;
        }
      }
    }
  }
}
