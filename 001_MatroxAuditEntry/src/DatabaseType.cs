namespace Matrox.AuditEntry
{
	/// <summary>
	/// Type of database used.
	/// </summary>
	public enum DataStorageType
	{
		/// <summary>
		/// Unknown database type.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// File-persisted database type.
		/// </summary>
		File = 1,

		/// <summary>
		/// In-memory database type.
		/// </summary>
		Memory = 2
	}
}
