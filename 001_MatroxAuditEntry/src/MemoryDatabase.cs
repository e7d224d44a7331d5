using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Matrox.AuditEntry
{
	/// <summary>
	/// In-memory SQLite database implementation of the DatabaseBase object.
	/// </summary>
	public sealed class MemoryDatabase : DatabaseBase
	{
		/// <summary>
		/// MemoryDatabase constructor.
		/// </summary>
		public MemoryDatabase()
		{
			// ":memory:" gives a database private to this connection that disappears when it is
			// closed, so the table must be created on every open.
			Open("Data source=:memory:;version=3", "CREATE TABLE IF NOT EXISTS eventHistory(id INTEGER PRIMARY KEY AUTOINCREMENT, logfileindex INTEGER, timestamp BIGINT, dataHeader BLOB, dataEvent BLOB)");
		}

		/// <summary>
		/// Insert data into database.
		/// </summary>
		/// <param name="logFileIndex">Index of the log file from which data was retrieved.</param>
		/// <param name="timestamp">Timestamp value to store.</param>
		/// <param name="dataHeader">Header data bytes value to store.</param>
		/// <param name="dataEvent">Event data bytes value to store.</param>
		public void InsertData(short logFileIndex, long timestamp, byte[] dataHeader, byte[] dataEvent)
		{
			// Passing null for the AUTOINCREMENT id lets SQLite assign the next key.
			string sqlQuery = "INSERT INTO eventHistory VALUES(null, @logfileindex, @timestamp, @dataheader, @dataevent)";

			Tuple<string, object>[] parameters =
			{
				Tuple.Create<string, object>("@logfileindex", logFileIndex),
				Tuple.Create<string, object>("@timestamp", timestamp),
				Tuple.Create<string, object>("@dataheader", dataHeader),
				Tuple.Create<string, object>("@dataevent", dataEvent)
			};

			// This method takes no lock itself, unlike the query and delete methods.
			ExecuteNonQuery(sqlQuery, parameters);
		}

		/// <summary>
		/// Remove data from a specific log file index from the database.
		/// </summary>
		/// <param name="logFileIndex">Index of the log file whose data is removed.</param>
		public void DeleteOlderData(short logFileIndex)
		{
			// Held so the delete does not run while another method on this object is reading
			// through the same connection.
			lock(SyncDatabaseConnection)
			{
				string sqlQuery = "DELETE FROM eventHistory WHERE logfileindex = @logfileindex";

				Tuple<string, object>[] parameters =
				{
					Tuple.Create<string, object>("@logfileindex", logFileIndex)
				};
				ExecuteNonQuery(sqlQuery, parameters);
			}
		}

		/// <summary>
		/// Retrieve data since a specified timestamp.
		/// </summary>
		/// <param name="timestamp">Timestamp</param>
		/// <returns>Raw audit entry pair results.</returns>
		public RawAuditEntryPair[] GetDataSince(long timestamp)
		{
			List<RawAuditEntryPair> rawdata = new List<RawAuditEntryPair>();
			lock (SyncDatabaseConnection)
			{
				// With no open connection every query returns an empty result rather than
				// throwing.
				if (null != DBCon)
				{
					using (SQLiteCommand cmd = new SQLiteCommand())
					{
						SQLiteParameter sqlQueryParam = new SQLiteParameter("@timestamp") { Value = timestamp };
						cmd.CommandText = "SELECT * FROM eventHistory WHERE timestamp >= @timestamp";
						cmd.Connection = DBCon;
						cmd.Parameters.Add(sqlQueryParam);

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								byte[] headerData = (byte[])reader["dataHeader"];
								byte[] eventData = (byte[])reader["dataEvent"];
								RawAuditEntryPair rae = new RawAuditEntryPair(headerData, eventData);
								rawdata.Add(rae);
							}
							// Rows come back in no guaranteed order, since the query has no ORDER
							// BY; callers must not rely on insertion or time order.
							reader.Close();
						}
					}
				}
			}
			return rawdata.ToArray();
		}

		/// <summary>
		/// Retrieve data in a specified time interval.
		/// </summary>
		/// <param name="timestampBegin">Timestamp to use as start time of the time interval.</param>
		/// <param name="timestampEnd">Timestamp to use as end time of the time interval.</param>
		/// <returns>Raw audit entry pair results.</returns>
		public RawAuditEntryPair[] GetDataFromInterval(long timestampBegin, long timestampEnd)
		{
			List<RawAuditEntryPair> rawdata = new List<RawAuditEntryPair>();
			lock (SyncDatabaseConnection)
			{
				if (null != DBCon)
				{
					using (SQLiteCommand cmd = new SQLiteCommand())
					{
						SQLiteParameter sqlQueryParamBegin = new SQLiteParameter("@timestampBegin") { Value = timestampBegin };
						SQLiteParameter sqlQueryParamEnd = new SQLiteParameter("@timestampEnd") { Value = timestampEnd };
						// The interval is half-open: a row stamped exactly at timestampEnd is
						// excluded, so the ranges [a,b) and [b,c) never return the same row twice.
						cmd.CommandText = "SELECT * FROM eventHistory WHERE timestamp >= @timestampBegin AND timestamp < @timestampEnd";
						cmd.Connection = DBCon;
						cmd.Parameters.Add(sqlQueryParamBegin);
						cmd.Parameters.Add(sqlQueryParamEnd);

						using(SQLiteDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								byte[] headerData = (byte[])reader["dataHeader"];
								byte[] eventData = (byte[])reader["dataEvent"];
								RawAuditEntryPair rae = new RawAuditEntryPair(headerData, eventData);
								rawdata.Add(rae);
							}
							reader.Close();
						}
					}
				}
			}
			return rawdata.ToArray();
		}

		/// <summary>
		/// Initialize with a log file.
		/// </summary>
		/// <param name="logFilePath">Path to the log file.</param>
		public void InitFromLogFile(string logFilePath)
		{
			// Each record is tagged with the reader's current log index, so a later
			// DeleteOlderData with that index removes exactly the records loaded from that file.
			using (var stream = new LogFileReader(logFilePath))
			{
				RawAuditEntryPair rae = stream.Read();
				// Read returns null at end of file, which ends the loop; an empty file inserts
				// nothing.
				while (null != rae)
				{
					// The timestamp is taken from the header bytes so the time-based queries can
					// filter on the column without parsing blobs.
					InsertData(stream.CurrentLogIndex, AuditEntryHeader.ParseTimestamp(rae.HeaderData), rae.HeaderData, rae.EventData);
					rae = stream.Read();
				}
			}
		}

		/// <summary>
		/// Retrieve the last inserted data.
		/// </summary>
		/// <returns>Raw audit entry pair representing last Audit Entry inserted.</returns>
		public RawAuditEntryPair RetrieveLastData()
		{
			RawAuditEntryPair rae = null;
			lock (SyncDatabaseConnection)
			{
				if (null != DBCon)
				{
					using (SQLiteCommand cmd = new SQLiteCommand())
					{
						// This picks the row with the greatest timestamp, not the most recently
						// inserted one; with equal timestamps the row returned is not defined.
						cmd.CommandText = "SELECT * FROM eventHistory ORDER BY timestamp DESC LIMIT 1";
						cmd.Connection = DBCon;
						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							// Only one result
							if (reader.Read())
							{
								byte[] headerData = (byte[])reader["dataHeader"];
								byte[] eventData = (byte[])reader["dataEvent"];
								rae = new RawAuditEntryPair(headerData, eventData);
							}
							reader.Close();
						}
					}
				}
			}
			// Null when the table is empty or there is no connection.
			return rae;
		}
	}
}
