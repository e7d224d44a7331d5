namespace Matrox.AuditEntry
{
	/// <summary>
	/// Type of database used.
	/// </summary>
	public enum DatabaseType
	{
		/// <summary>
		/// Unknown database type.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// File-persisted database type.
		/// </summary>
		FileDatabase = 1,

		/// <summary>
		/// In-memory database type.
		/// </summary>
		MemoryDatabase = 2
	}
}
