namespace Matrox.AuditEntry
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;

  /// <summary>
  /// Define the OnSavedEvent event which is triggered when the AuditCenterService called SaveEvent
  /// </summary>
  public sealed class AuditEventStorageManagerEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the AuditEventStorageManagerEventArgs class
    /// </summary>
    /// <param name="pairs">The audits (one from each client application) that are saved</param>
    public AuditEventStorageManagerEventArgs(AuditEntryPair[] pairs) 
    {
      // The collection wraps the caller's array without copying it, so later writes to that array
      // show through to subscribers; a null array throws here.
      this.AuditPairs = new ReadOnlyCollection<AuditEntryPair>(pairs);
    }

    /// <summary>
    /// Gets the audit events that are saved
    /// </summary>
    public ReadOnlyCollection<AuditEntryPair> AuditPairs { get; private set; }
  }
}
