namespace Matrox.AuditEntry
{
  using System;
  using System.Globalization;
  using System.IO;

  /// <summary>
  /// Writes audit events to a rotating binary log made of a fixed number of chunk files.
  /// <para>Each record is the marshaled AuditEntryHeader followed by the event bytes. The chunks are
  /// "logFilePath.0" to "logFilePath.(n-1)"; "logFilePath.current" holds the index of the chunk being written,
  /// so a LogFileReader knows which chunk is the newest. The reader finds the end of each record from the
  /// header's EventBinaryDataSize, so that field must hold the event's length.</para>
  /// </summary>
  public sealed class LogFileWriter : IDisposable
  {
    /// <summary>
    /// The base path of the log
    /// </summary>
    private string logFilePath;

    /// <summary>
    /// Size a chunk may reach before the next chunk is used
    /// </summary>
    private long logFileMaxSize;

    /// <summary>
    /// Number of chunks in the ring
    /// </summary>
    private short numberOfChunks;

    /// <summary>
    /// The chunk being written
    /// </summary>
    private FileStream stream;

    /// <summary>
    /// Sync lock for writes and rotation
    /// </summary>
    private object writeSyncLock = new object();

    /// <summary>
    /// Initializes a new instance of the LogFileWriter class. Writing goes on at the end of the chunk that
    /// was current when the log was last written.
    /// </summary>
    /// <param name="logFilePath">The base path of the log</param>
    /// <param name="logFileMaxSize">Size of each log chunk</param>
    /// <param name="numberOfChunks">Number of log chunks kept</param>
    public LogFileWriter(string logFilePath, long logFileMaxSize, short numberOfChunks)
    {
      this.logFilePath = logFilePath;
      this.logFileMaxSize = logFileMaxSize;
      this.numberOfChunks = numberOfChunks;

      short index = LogFileWriter.ReadCurrentIndex(logFilePath);
      this.CurrentLogIndex = (index < numberOfChunks) ? index : (short)0;
      this.OpenChunk(FileMode.Append);
    }

    /// <summary>
    /// Gets the index of the chunk being written
    /// </summary>
    public short CurrentLogIndex { get; private set; }

    /// <summary>
    /// Appends one record to the log. When the record does not fit in the current chunk, the next chunk
    /// (the oldest one) is emptied and used.
    /// </summary>
    /// <param name="dataHeader">The marshaled AuditEntryHeader</param>
    /// <param name="dataEvent">The marshaled event data</param>
    public void AddToLog(Byte[] dataHeader, Byte[] dataEvent)
    {
      lock (this.writeSyncLock)
      {
        // A record larger than a chunk still goes into a chunk of its own.
        if ((this.stream.Length > 0) && (this.stream.Length + dataHeader.Length + dataEvent.Length > this.logFileMaxSize))
        {
          this.stream.Dispose();
          this.CurrentLogIndex = (short)((this.CurrentLogIndex + 1) % this.numberOfChunks);
          this.OpenChunk(FileMode.Create);
        }

        this.stream.Write(dataHeader, 0, dataHeader.Length);
        this.stream.Write(dataEvent, 0, dataEvent.Length);
        this.stream.Flush();
      }
    }

    /// <summary>
    /// Closes the current chunk
    /// </summary>
    public void Dispose()
    {
      lock (this.writeSyncLock)
      {
        if (this.stream != null)
        {
          this.stream.Dispose();
          this.stream = null;
        }
      }
    }

    /// <summary>
    /// Gets the path of a chunk
    /// </summary>
    /// <param name="logFilePath">The base path of the log</param>
    /// <param name="index">The chunk index</param>
    /// <returns>The chunk path</returns>
    internal static string GetChunkPath(string logFilePath, int index)
    {
      return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", logFilePath, index);
    }

    /// <summary>
    /// Reads the index of the current chunk of a log
    /// </summary>
    /// <param name="logFilePath">The base path of the log</param>
    /// <returns>The index written by the last writer, 0 when the log has none</returns>
    internal static short ReadCurrentIndex(string logFilePath)
    {
      string indexPath = logFilePath + ".current";
      short index;
      if (File.Exists(indexPath) && short.TryParse(File.ReadAllText(indexPath).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0)
      {
        return index;
      }

      return 0;
    }

    /// <summary>
    /// Opens the current chunk and records its index
    /// </summary>
    /// <param name="mode">Append to continue a chunk, Create to empty it</param>
    private void OpenChunk(FileMode mode)
    {
      this.stream = new FileStream(LogFileWriter.GetChunkPath(this.logFilePath, this.CurrentLogIndex), mode, FileAccess.Write, FileShare.Read);
      File.WriteAllText(this.logFilePath + ".current", this.CurrentLogIndex.ToString(CultureInfo.InvariantCulture));
    }
  }
}
