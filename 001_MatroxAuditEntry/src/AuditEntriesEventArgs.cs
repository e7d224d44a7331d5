namespace Matrox.AuditEntry
{
  using System;
  using System.Collections.ObjectModel;

  /// <summary>
  /// Carries audit entries received from a device to the subscribers of the supervisor's events.
  /// </summary>
  [Serializable]
  public sealed class AuditEntriesEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the AuditEntriesEventArgs class
    /// </summary>
    /// <param name="pairs">The audit entries received; an empty array signals a service termination</param>
    public AuditEntriesEventArgs(AuditEntryPair[] pairs)
    {
      // The collection wraps the caller's array without copying it; a null array throws here.
      this.EntryPairs = new ReadOnlyCollection<AuditEntryPair>(pairs);
    }

    /// <summary>
    /// Gets the audit entries received
    /// </summary>
    public ReadOnlyCollection<AuditEntryPair> EntryPairs { get; private set; }
  }
}
