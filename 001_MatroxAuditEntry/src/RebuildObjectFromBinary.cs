namespace Matrox.AuditEntry
{
  using System;

  /// <summary>
  /// Rebuilds the managed event data object from its marshaled bytes (see AuditFactory).
  /// </summary>
  /// <param name="data">The marshaled event data</param>
  /// <returns>The managed event data, or null when the bytes cannot be read</returns>
  public delegate object RebuildObjectFromBinary(Byte[] data);
}
