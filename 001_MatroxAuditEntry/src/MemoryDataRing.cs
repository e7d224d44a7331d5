namespace Matrox.AuditEntry
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// DataRing that can be used to store data in a Memory Database
  /// </summary>
  public sealed class MemoryDataRing
  {
    /// <summary>
    /// Holds a Start and an End Integer for Ring Indexing.
    /// </summary>
    struct IndexRange
    {
      /// <summary>
      /// Start and End are both inclusive array indexes; a range with End below Start yields no
      /// iterations.
      /// </summary>
      public int Start;
      public int End;

      public IndexRange(int start, int end)
      {
        Start = start;
        End = end;
      }
    }

    /// <summary>
    /// Internal Ring Element used in the MemoryDataRing Class
    /// </summary>
    class RingElement 
    {
      public long TimeStamp { get; set; }
      public Byte[] DataHeader { get; set; }
      public Byte[] DataEvent { get; set; }
    }

    /// <summary>
    /// Storage Ring
    /// </summary>
    private RingElement[] elements;

    /// <summary>
    /// Where in the data ring next the next write will be
    /// </summary>
    private int nextWriteIndex;

    /// <summary>
    /// Will be true when ring arrives to the end, otherwise false (default value)
    /// </summary>
    private bool isWrappedAround;

    /// <summary>
    /// Where in the data ring has the most recent data been saved
    /// </summary>
    private int latestTimestampIndex = -1;
    /// <summary>
    /// Starts below every real tick value so the first insert always becomes the latest.
    /// </summary>
    private long latestTimestamp = long.MinValue;

    /// <summary>
    /// Will be true if the data ring is currently empty otherwise false.
    /// </summary>
    private bool isEmpty = true;

    /// <summary>
    /// Sync lock for all DataRing changes
    /// </summary>
    private object ringSyncLock = new object();

    /// <summary>
    /// Initializes a new instance of the MemoryDataRing class
    /// </summary>
    /// <param name="capacity">The number of audit parent to keep in the ring</param>
    public MemoryDataRing(int capacity)
    {
      // A capacity of zero makes the first insert throw, and a negative one throws here.
      this.elements = new RingElement[capacity];

      for (int i = 0; i < capacity; i++)
      {
        this.elements[i] = new RingElement();
      }
    }

    /// <summary>
    /// Inserts a new data entry in the DataRing.
    /// </summary>
    /// <param name="timestamp">The timestamp (in ticks) of the audit pairs</param>
    /// <param name="dataHeader">The header bytes</param>
    /// <param name="dataEvent">The audit events bytes</param>
    public void InsertData(long timestamp, Byte[] dataHeader, Byte[] dataEvent)
    {
      lock (this.ringSyncLock)
      {
        // Overwrites the oldest slot once the ring has wrapped; the byte arrays are stored by
        // reference, not copied.
        RingElement elt = this.elements[this.nextWriteIndex];

        elt.TimeStamp = timestamp;
        elt.DataHeader = dataHeader;
        elt.DataEvent = dataEvent;

        // Keep track of the most recent element
        if (this.latestTimestamp < elt.TimeStamp)
        {
          this.latestTimestamp = elt.TimeStamp;
          this.latestTimestampIndex = this.nextWriteIndex;
        }

        this.nextWriteIndex++;
        // With capacity 3, writes go to 0, 1, 2 and then back to 0, setting the wrapped flag for
        // good.
        if (this.nextWriteIndex >= this.elements.Length)
        {
          this.nextWriteIndex = 0;
          this.isWrappedAround = true;
        }

        this.isEmpty = false;
      }
    }

    /// <summary>
    /// Retrieve the last audit event and associated data
    /// </summary>
    /// <returns>The latest available audit event and associated header</returns>
    public RawAuditEntryPair RetrieveLastData()
    {
      lock (this.ringSyncLock)
      {
        if (this.latestTimestampIndex >= 0)
        {
          var element = this.elements[this.latestTimestampIndex];
          return new RawAuditEntryPair(element.DataHeader, element.DataEvent);          
        }

        return null;
      }
    }

    /// <summary>
    /// Gets the pairs since the specified timestamp until the very end. 
    /// <para>This API should not be used if the DataRing is large or if many callers can call at the same time.</para>
    /// </summary>
    /// <param name="timestamp">The timestamp (in ticks)</param>
    /// <returns>All pairs after the given timestamp</returns>
    public RawAuditEntryPair[] GetDataSince(long timestamp)
    {
      return GetDataFromInterval(timestamp, long.MaxValue);
    }

    /// <summary>
    /// Gets the pairs that are between the given timestamps.
    /// </summary>
    /// <param name="timestampBegin">The begining timestamp</param>
    /// <param name="timestampEnd">The end timestamp</param>
    /// <returns>The requested data from the DataRing.</returns>
    public RawAuditEntryPair[] GetDataFromInterval(long timestampBegin, long timestampEnd)
    {
      // The arguments are swapped so begin is the larger bound, letting callers pass them in
      // either order.
      long begin = Math.Max(timestampBegin, timestampEnd);
      long end = Math.Min(timestampBegin, timestampEnd);

      List<RawAuditEntryPair> results = new List<RawAuditEntryPair>();

      lock (this.ringSyncLock)
      {
        // From here we do a backward search in the database, the initial hope was
        // that smaller databases will give us the best performance, however even with 30000
        // entries, this loop takes only 1 msec. So we do not have to fear huge database taking a long
        // time here and the whole method locks other threads that are also trying to get data.

        IndexRange[] scanIndexRanges = GetBackwardScanRanges();

        bool finished = false;
        int extraElementScan = 10;

        for (int ir = 0; (!finished) && (ir < scanIndexRanges.Length); ir++)
        {
          // Scans newest to oldest within each range, so inserting at position 0 keeps results in
          // ring order, oldest first.
          for (int i = scanIndexRanges[ir].End; (!finished) && (i >= scanIndexRanges[ir].Start); i--)
          {
            RingElement elt = this.elements[i];
            // The upper bound is exclusive and the lower bound inclusive: a record whose timestamp
            // equals the larger bound is never returned.
            if (elt.TimeStamp < begin)
            {
              // Elements never written keep timestamp 0, so they are only returned when the lower
              // bound is 0 or below.
              if (elt.TimeStamp >= end)
              {
                results.Insert(0, new RawAuditEntryPair(elt.DataHeader, elt.DataEvent));
              }
              else
              {
                // Go a little further back (10 extra older elements) before stopping the scan,
                // since elements are not strictly ordered by timestamp.
                if (--extraElementScan == 0)
                {
                  finished = true;
                }
              }
            }
          }
        }
      }

      return results.ToArray();
    }

    /// <summary>
    /// Init memory database using a log file
    /// </summary>
    /// <param name="logFilePath">The log file to load</param>
    public void InitFromLogFile(string logFilePath)
    {
      // Each record is inserted with the timestamp read from its header bytes, so replaying a file
      // larger than the capacity keeps only its last records.
      using (var reader = new LogFileReader(logFilePath))
      {
        var auditPair = reader.Read();
        while (auditPair != null)
        {
          InsertData(AuditEntryHeader.ParseTimestamp(auditPair.HeaderData), auditPair.HeaderData, auditPair.EventData);
          auditPair = reader.Read();
        }
      }
    }

    /// <summary>
    /// Retrieve a set of data ranges that coincide with the details of the DataRing.
    /// </summary>
    /// <returns>Set of intervals that can be used to iterate through the DataRing</returns>
    private IndexRange[] GetBackwardScanRanges()
    {
      List<IndexRange> ranges = new List<IndexRange>();

      lock (this.ringSyncLock)
      {
        if (!this.isEmpty)
        {
          // From the first written element (0) to the next to write (ringIndex-1)
          ranges.Add(new IndexRange(0, this.nextWriteIndex - 1));
          // Scanned second because these slots hold the older records once the ring has wrapped.
          if (this.isWrappedAround)
          {
            // From the next to write to the end
            ranges.Add(new IndexRange(this.nextWriteIndex, this.elements.Length - 1));
          }
        }
      }

      return ranges.ToArray();
    }
  }
}
