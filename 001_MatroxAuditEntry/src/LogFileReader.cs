namespace Matrox.AuditEntry
{
  using System;
  using System.Collections.Generic;
  using System.IO;

  /// <summary>
  /// Reads back the records of a log written by LogFileWriter, from the oldest chunk to the newest.
  /// </summary>
  public sealed class LogFileReader : IDisposable
  {
    /// <summary>
    /// Indexes of the chunks still to read, oldest first
    /// </summary>
    private Queue<short> chunksToRead = new Queue<short>();

    /// <summary>
    /// The base path of the log
    /// </summary>
    private string logFilePath;

    /// <summary>
    /// The chunk being read
    /// </summary>
    private BinaryReader reader;

    /// <summary>
    /// Initializes a new instance of the LogFileReader class
    /// </summary>
    /// <param name="logFilePath">The base path of the log (as given to LogFileWriter)</param>
    public LogFileReader(string logFilePath)
    {
      this.logFilePath = logFilePath;

      // Chunks are created in index order, so the existing ones are 0..count-1; once the ring has
      // wrapped, the chunks after the current one hold the oldest records.
      short count = 0;
      while (File.Exists(LogFileWriter.GetChunkPath(logFilePath, count)))
      {
        count++;
      }

      short current = LogFileWriter.ReadCurrentIndex(logFilePath);
      for (short i = 1; i <= count; i++)
      {
        this.chunksToRead.Enqueue((short)((current + i) % count));
      }
    }

    /// <summary>
    /// Gets the index of the chunk the last record was read from
    /// </summary>
    public short CurrentLogIndex { get; private set; }

    /// <summary>
    /// Reads the next record
    /// </summary>
    /// <returns>The next record, or null at the end of the log</returns>
    public RawAuditEntryPair Read()
    {
      while (true)
      {
        if (this.reader == null)
        {
          if (this.chunksToRead.Count == 0)
          {
            return null;
          }

          this.CurrentLogIndex = this.chunksToRead.Dequeue();
          FileStream stream = new FileStream(LogFileWriter.GetChunkPath(this.logFilePath, this.CurrentLogIndex), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
          this.reader = new BinaryReader(stream);
        }

        // The header gives the size of the event bytes that follow it. A chunk ends at its last
        // complete record.
        Byte[] headerData = this.reader.ReadBytes(AuditEntryHeader.BinarySize);
        if (headerData.Length == AuditEntryHeader.BinarySize)
        {
          int eventSize = AuditEntryHeader.ParseEventBinaryDataSize(headerData);
          long left = this.reader.BaseStream.Length - this.reader.BaseStream.Position;
          if ((eventSize >= 0) && (eventSize <= left))
          {
            return new RawAuditEntryPair(headerData, this.reader.ReadBytes(eventSize));
          }
        }

        this.reader.Dispose();
        this.reader = null;
      }
    }

    /// <summary>
    /// Closes the chunk being read
    /// </summary>
    public void Dispose()
    {
      if (this.reader != null)
      {
        this.reader.Dispose();
        this.reader = null;
      }
    }
  }
}
