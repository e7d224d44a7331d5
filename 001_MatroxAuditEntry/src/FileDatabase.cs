using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Matrox.AuditEntry
{
	/// <summary>
	/// File-persisted SQLite database implementation of the DatabaseBase object, with the device serial number
	/// of each event.
	/// <para>Inserted events are kept in an open transaction and exported (committed) to the file once the
	/// count threshold is reached or the time span has passed since the last export, checked on each insert;
	/// queries see them at once. Close(true) and Dispose export what is left.</para>
	/// </summary>
	public sealed class FileDatabase : DatabaseBase
	{
		/// <summary>
		/// Time span after which the next insert exports the pending events.
		/// </summary>
		private TimeSpan exportTimeSpan;

		/// <summary>
		/// Number of pending events that triggers an export.
		/// </summary>
		private int exportCountThreshold;

		/// <summary>
		/// Transaction holding the events not exported yet.
		/// </summary>
		private SQLiteTransaction pendingTransaction;

		/// <summary>
		/// Number of events not exported yet.
		/// </summary>
		private int pendingCount;

		/// <summary>
		/// Time of the last export.
		/// </summary>
		private DateTime lastExport = DateTime.Now;

		/// <summary>
		/// FileDatabase constructor: events are exported after the time span or the count, whichever comes first.
		/// </summary>
		/// <param name="filePath">Path of the database file (created when missing).</param>
		/// <param name="exportTimeSpan">The time span after which events are exported.</param>
		/// <param name="exportCountThreshold">The number of events that triggers an export.</param>
		public FileDatabase(string filePath, TimeSpan exportTimeSpan, int exportCountThreshold)
		{
			this.exportTimeSpan = exportTimeSpan;
			this.exportCountThreshold = exportCountThreshold;

			SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder() { DataSource = filePath, Version = 3 };
			Open(builder.ToString(), "CREATE TABLE IF NOT EXISTS eventHistory(id INTEGER PRIMARY KEY AUTOINCREMENT, timestamp BIGINT, serialnumber TEXT, dataHeader BLOB, dataEvent BLOB)");
		}

		/// <summary>
		/// FileDatabase constructor: events are exported after the time span.
		/// </summary>
		/// <param name="filePath">Path of the database file (created when missing).</param>
		/// <param name="exportTimeSpan">The time span after which events are exported.</param>
		public FileDatabase(string filePath, TimeSpan exportTimeSpan)
			: this(filePath, exportTimeSpan, int.MaxValue)
		{
		}

		/// <summary>
		/// FileDatabase constructor: events are exported by count.
		/// </summary>
		/// <param name="filePath">Path of the database file (created when missing).</param>
		/// <param name="exportCountThreshold">The number of events that triggers an export.</param>
		public FileDatabase(string filePath, int exportCountThreshold)
			: this(filePath, TimeSpan.MaxValue, exportCountThreshold)
		{
		}

		/// <summary>
		/// FileDatabase constructor: each event is exported as it is inserted.
		/// </summary>
		/// <param name="filePath">Path of the database file (created when missing).</param>
		public FileDatabase(string filePath)
			: this(filePath, TimeSpan.MaxValue, 1)
		{
		}

		/// <summary>
		/// Insert data into database.
		/// </summary>
		/// <param name="timestamp">Timestamp value to store.</param>
		/// <param name="serialNumber">Serial number of the device the event comes from.</param>
		/// <param name="dataHeader">Header data bytes value to store.</param>
		/// <param name="dataEvent">Event data bytes value to store.</param>
		public void InsertData(long timestamp, string serialNumber, byte[] dataHeader, byte[] dataEvent)
		{
			lock (SyncDatabaseConnection)
			{
				if (null == this.pendingTransaction)
				{
					this.pendingTransaction = DBCon.BeginTransaction();
				}

				string sqlQuery = "INSERT INTO eventHistory VALUES(null, @timestamp, @serialnumber, @dataheader, @dataevent)";

				Tuple<string, object>[] parameters =
				{
					Tuple.Create<string, object>("@timestamp", timestamp),
					Tuple.Create<string, object>("@serialnumber", serialNumber),
					Tuple.Create<string, object>("@dataheader", dataHeader),
					Tuple.Create<string, object>("@dataevent", dataEvent)
				};
				ExecuteNonQuery(sqlQuery, parameters);

				this.pendingCount++;
				if ((this.pendingCount >= this.exportCountThreshold) || (DateTime.Now - this.lastExport >= this.exportTimeSpan))
				{
					Export();
				}
			}
		}

		/// <summary>
		/// Close database.
		/// </summary>
		/// <param name="exportPendingEvents">True to export the events not exported yet; false drops them.</param>
		public void Close(bool exportPendingEvents)
		{
			lock (SyncDatabaseConnection)
			{
				if (exportPendingEvents)
				{
					Export();
				}
				else if (null != this.pendingTransaction)
				{
					this.pendingTransaction.Rollback();
					this.pendingTransaction.Dispose();
					this.pendingTransaction = null;
					this.pendingCount = 0;
				}

				Close();
			}
		}

		/// <summary>
		/// Retrieve data since a specified timestamp.
		/// </summary>
		/// <param name="timestamp">Timestamp</param>
		/// <returns>Raw audit entry pair results, in insertion order.</returns>
		public RawAuditEntryPair[] GetDataSince(long timestamp)
		{
			return Query("SELECT * FROM eventHistory WHERE timestamp >= @timestamp ORDER BY id",
				Tuple.Create<string, object>("@timestamp", timestamp));
		}

		/// <summary>
		/// Retrieve data in a specified time interval (the end is excluded).
		/// </summary>
		/// <param name="timestampBegin">Timestamp to use as start time of the time interval.</param>
		/// <param name="timestampEnd">Timestamp to use as end time of the time interval.</param>
		/// <returns>Raw audit entry pair results, in insertion order.</returns>
		public RawAuditEntryPair[] GetDataFromInterval(long timestampBegin, long timestampEnd)
		{
			return Query("SELECT * FROM eventHistory WHERE timestamp >= @timestampBegin AND timestamp < @timestampEnd ORDER BY id",
				Tuple.Create<string, object>("@timestampBegin", timestampBegin),
				Tuple.Create<string, object>("@timestampEnd", timestampEnd));
		}

		/// <summary>
		/// Retrieve all data of a device.
		/// </summary>
		/// <param name="serialNumber">Serial number of the device.</param>
		/// <returns>Raw audit entry pair results, in insertion order.</returns>
		public RawAuditEntryPair[] GetDataForDevice(string serialNumber)
		{
			return Query("SELECT * FROM eventHistory WHERE serialnumber = @serialnumber ORDER BY id",
				Tuple.Create<string, object>("@serialnumber", serialNumber));
		}

		/// <summary>
		/// Retrieve the data with the greatest timestamp.
		/// </summary>
		/// <returns>Raw audit entry pair, null when the database is empty.</returns>
		public RawAuditEntryPair RetrieveLastData()
		{
			RawAuditEntryPair[] rae = Query("SELECT * FROM eventHistory ORDER BY timestamp DESC, id DESC LIMIT 1");
			return (rae.Length > 0) ? rae[0] : null;
		}

		/// <summary>
		/// Retrieve the data of a device with the greatest timestamp.
		/// </summary>
		/// <param name="serialNumber">Serial number of the device.</param>
		/// <returns>Raw audit entry pair, null when the device has no data.</returns>
		public RawAuditEntryPair RetrieveLastData(string serialNumber)
		{
			RawAuditEntryPair[] rae = Query("SELECT * FROM eventHistory WHERE serialnumber = @serialnumber ORDER BY timestamp DESC, id DESC LIMIT 1",
				Tuple.Create<string, object>("@serialnumber", serialNumber));
			return (rae.Length > 0) ? rae[0] : null;
		}

		/// <summary>
		/// Exports the events left before releasing the connection.
		/// </summary>
		/// <param name="disposing">If disposing is called</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (SyncDatabaseConnection)
				{
					Export();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Commits the pending events to the file.
		/// </summary>
		private void Export()
		{
			if (null != this.pendingTransaction)
			{
				this.pendingTransaction.Commit();
				this.pendingTransaction.Dispose();
				this.pendingTransaction = null;
			}

			this.pendingCount = 0;
			this.lastExport = DateTime.Now;
		}

		/// <summary>
		/// Runs a query and returns its rows as raw pairs.
		/// </summary>
		/// <param name="sqlQuery">The query</param>
		/// <param name="parameters">Its parameters</param>
		/// <returns>Raw audit entry pair results.</returns>
		private RawAuditEntryPair[] Query(string sqlQuery, params Tuple<string, object>[] parameters)
		{
			List<RawAuditEntryPair> rawdata = new List<RawAuditEntryPair>();
			lock (SyncDatabaseConnection)
			{
				// With no open connection every query returns an empty result rather than throwing.
				if (null != DBCon)
				{
					using (SQLiteCommand cmd = new SQLiteCommand(sqlQuery, DBCon))
					{
						foreach (Tuple<string, object> parameter in parameters)
						{
							cmd.Parameters.Add(new SQLiteParameter(parameter.Item1) { Value = parameter.Item2 });
						}

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								rawdata.Add(new RawAuditEntryPair((byte[])reader["dataHeader"], (byte[])reader["dataEvent"]));
							}
						}
					}
				}
			}
			return rawdata.ToArray();
		}
	}
}
