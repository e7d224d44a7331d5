namespace Matrox.AuditEntry
{
  using System;
  using System.Data.SQLite;

  /// <summary>
  /// Base class for SQLite databases used to store events
  /// </summary>
  public class DatabaseBase : IDisposable
  {
    /// <summary>
    /// Dispose flag
    /// </summary>
    private bool disposed;

    protected DatabaseBase()
    {
      // Created before any connection so Open and Close can always lock on it.
      this.SyncDatabaseConnection = new Object();
    }

    /// <summary>
    /// Gets or sets the database connection reference
    /// </summary>
    protected SQLiteConnection DBCon { get; set; }

    /// <summary>
    /// Gets or sets a lock to use the database safetly (thread-safety)
    /// </summary>
    protected Object SyncDatabaseConnection { get; set; }

    /// <summary>
    /// Close database.
    /// Call this method to have connection and disk storage in the same state
    /// </summary>
    public virtual void Close()
    {
      lock (this.SyncDatabaseConnection)
      {
        if (null != this.DBCon)
        {
          // The connection stays assigned after closing, so it can still be disposed later.
          this.DBCon.Close();
        }
      }
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    /// <param name="disposing">If disposing is called</param>
    protected virtual void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        if (disposing)
        {
          // Cleanup if managed object
          if (null != this.DBCon)
          {
            this.DBCon.Dispose();
            this.DBCon = null;
          }
        }

        this.disposed = true;
      }
    }

    /// <summary>
    /// Open SQLite database.
    /// </summary>
    /// <param name="databaseConnection">SQLite database object</param>
    /// <param name="tableCreationCmd">Table creation command</param>
    protected void Open(String databaseConnection, String tableCreationCmd)
    {
      lock (this.SyncDatabaseConnection)
      {
        // Checks run inside the lock; an invalid argument leaves any existing connection
        // untouched.
        if (string.IsNullOrWhiteSpace(databaseConnection))
        {
          throw new ArgumentNullException("databaseConnection");
        }

        if (string.IsNullOrWhiteSpace(tableCreationCmd))
        {
          throw new ArgumentNullException("tableCreationCmd");
        }

        // Open DB
        this.DBCon = new SQLiteConnection(databaseConnection);
        this.DBCon.Open();

        // Prepare/execute command for the creation of the table if not already present
        using (SQLiteCommand command = this.DBCon.CreateCommand())
        {
          command.CommandText = tableCreationCmd;
          // The creation command runs on every open, so it must be valid when the table already
          // exists.
          command.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Execute a plain old SQL Non-Query statement
    /// </summary>
    /// <param name="commandText">The command</param>
    /// <param name="parameterList">List of type safe parameters</param>
    protected void ExecuteNonQuery(String commandText, params Tuple<string, Object>[] parameterList)
    {
      if (string.IsNullOrWhiteSpace(commandText))
      {
        throw new ArgumentNullException("commandText");
      }

      // Runs without taking the connection lock; callers must hold it themselves when threads
      // share the connection.
      using (System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand())
      {
        command.CommandText = commandText;
        command.Connection = this.DBCon;

        foreach (Tuple<string, Object> data in parameterList)
        {
          // Each tuple gives the parameter name and its value, so values are bound, not pasted
          // into the SQL text.
          System.Data.SQLite.SQLiteParameter param = new System.Data.SQLite.SQLiteParameter(data.Item1);
          param.Value = data.Item2;

          command.Parameters.Add(param);
        }

        command.ExecuteNonQuery();
      }
    }
  }
}
