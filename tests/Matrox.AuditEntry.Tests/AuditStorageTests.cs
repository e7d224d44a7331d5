/*
 * Exercises the audit storage with a small packed record type. Entries are built as header and
 * body pairs, pushed through AuditEventStorageManager into its memory ring, file database or
 * rotating log files, and read back as raw byte pairs. AuditFactory then turns those bytes into
 * managed objects again, using the rebuild delegate that the test constructor registers before any
 * read. Timestamps are derived from each entry's value, so every time filter can be checked
 * against plain numbers. Each test instance works in its own temporary directory, which is removed
 * on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Matrox.Utilities;
using Xunit;

namespace Matrox.AuditEntry.Tests
{
    /// <summary>A packed audit record like the device ones (004/005/006), rebuilt through MarshalHelp.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public sealed class CounterAuditEntry
    {
        /// <summary>
        /// Event id written into every header. The factory looks up the rebuild delegate by this
        /// id; the id 7999 used below is never registered.
        /// </summary>
        public const int Id = 7001;
        /// <summary>
        /// Sequential layout with Pack = 1 puts Value (4 bytes) directly before Extra (8 bytes)
        /// with no padding. Marshal.SizeOf therefore gives 12, the body length written into each
        /// header.
        /// </summary>
        public int Value;
        public long Extra;

        /// <summary>
        /// Rebuild delegate: turns the raw body bytes back into an instance through
        /// MarshalHelp.ToManaged. It returns object so it fits the per-id delegate that
        /// AuditFactory keeps.
        /// </summary>
        public static object RecreateObjectFromBinary(byte[] data)
        {
            return MarshalHelp.ToManaged<CounterAuditEntry>(data);
        }
    }

    public class AuditStorageTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance for every test, so each test gets a fresh, uniquely named
        /// folder and no files are shared between tests.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "audit-tests-" + Guid.NewGuid().ToString("N"));

        public AuditStorageTests()
        {
            Directory.CreateDirectory(dir);
            // Runs before any test reads data back, because the factory rebuilds a body only when
            // its header id has a registered delegate.
            AuditFactory.RegisterEventTypeRebuildDelegate(CounterAuditEntry.Id, CounterAuditEntry.RecreateObjectFromBinary);
        }

        public void Dispose()
        {
            // Deleting recursively also removes the database and log files a test wrote.
            Directory.Delete(dir, true);
        }

        private static AuditEntryPair Entry(int value, string serial = "SN-1")
        {
            // The timestamp is 1000 ticks per unit of value, so Entry(2) carries 2000 ticks. A
            // bound of 2000 in the tests below therefore falls exactly on that entry. Extra is the
            // negated value, so the second field can be checked after a round trip.
            var header = new AuditEntryHeader(CounterAuditEntry.Id, Marshal.SizeOf(typeof(CounterAuditEntry)), new DateTime(1000L * value), serial);
            return new AuditEntryPair(header, new CounterAuditEntry { Value = value, Extra = -value });
        }

        private static int[] Values(RawAuditEntryPair[] raw)
        {
            // Rebuilds each raw pair through the factory and keeps only Value, in store order, so
            // the assertions compare plain int arrays.
            return AuditFactory.GetManagedPairs(raw).Select(p => ((CounterAuditEntry)p.EventData).Value).ToArray();
        }

        [Fact]
        public void MemoryRingStoresAndReturnsEntries()
        {
            using (var manager = new AuditEventStorageManager())
            {
                manager.EnableMemoryDatabase(10);
                manager.SavedEvent(new[] { Entry(1), Entry(2), Entry(3) });

                // The entry at exactly 2000 ticks (value 2) is included and the one at 1000 is
                // not, so the "since" bound is inclusive.
                Assert.Equal(new[] { 2, 3 }, Values(manager.GetDataSince(2000, DataStorageType.Memory)));
                Assert.Equal(3, Values(new[] { manager.GetLastData(DataStorageType.Memory) }).Single());
            }
        }

        [Fact]
        public void MemoryRingKeepsOnlyTheNewestOnceWrapped()
        {
            var ring = new MemoryDataRing(3);
            for (int i = 1; i <= 5; i++)
            {
                var pair = Entry(i);
                // The ring holds only 3 records, so inserts 4 and 5 overwrite the two oldest.
                // Header and body go in as separate byte arrays next to the timestamp.
                ring.InsertData(pair.Header.Timestamp, MarshalHelp.FromManaged(pair.Header), MarshalHelp.FromManaged(pair.EventData));
            }

            Assert.Equal(new[] { 3, 4, 5 }, Values(ring.GetDataSince(0)));
        }

        [Theory]
        [InlineData(2000, 4000)]
        [InlineData(4000, 2000)]
        public void MemoryRingIntervalIncludesLowerBoundOnlyInEitherOrder(long a, long b)
        {
            using (var manager = new AuditEventStorageManager())
            {
                manager.EnableMemoryDatabase(10);
                manager.SavedEvent(new[] { Entry(1), Entry(2), Entry(3), Entry(4), Entry(5) });

                // Bounds 2000 and 4000 keep entry 2 and drop entry 4, whichever order the bounds
                // are passed in.
                Assert.Equal(new[] { 2, 3 }, Values(manager.GetDataFromInterval(a, b, DataStorageType.Memory)));
            }
        }

        [Fact]
        public void FileDatabaseKeepsEntriesPerDeviceAcrossReopen()
        {
            string path = Path.Combine(dir, "audit.db");
            using (var manager = new AuditEventStorageManager())
            {
                // Threshold 2: the third entry is still pending when the manager is disposed.
                manager.EnableFileDatabase(path, 2);
                manager.SavedEvent(new[] { Entry(1, "SN-A"), Entry(2, "SN-B"), Entry(3, "SN-A") });
                Assert.Equal(new[] { 2, 3 }, Values(manager.GetDataFromInterval(2000, 4000, DataStorageType.File)));
            }

            using (var manager = new AuditEventStorageManager())
            {
                manager.EnableFileDatabase(path);
                // Only SN-A's entries come back, oldest first, so the per-device query filters on
                // the serial written into each header.
                Assert.Equal(new[] { 1, 3 }, Values(manager.GetDataFromFileDatabaseForDevice("SN-A")));
                Assert.Equal(2, Values(new[] { manager.GetLastData("SN-B") }).Single());
                // All three entries are found after reopening, so the entry still held at Dispose
                // was written to the file as well.
                Assert.Equal(3, Values(manager.GetDataSince(0, DataStorageType.File)).Length);
            }
        }

        [Fact]
        public void LogFilesRotateAndReloadIntoTheMemoryRing()
        {
            string path = Path.Combine(dir, "audit.log");
            // A log record is a header followed by its 12-byte body, so a chunk of 2 * recordSize
            // holds exactly two records.
            long recordSize = AuditEntryHeader.BinarySize + Marshal.SizeOf(typeof(CounterAuditEntry));
            using (var manager = new AuditEventStorageManager())
            {
                // Two records per chunk, three chunks: the seventh record empties the oldest chunk.
                manager.EnableLogFile(path, 2 * recordSize, 3);
                for (int i = 1; i <= 7; i++)
                {
                    manager.SavedEvent(Entry(i));
                }
            }

            using (var manager = new AuditEventStorageManager())
            {
                manager.EnableMemoryDatabase(100);
                manager.InitDatabaseFromLogFile(path);
                // Chunks fill as {1,2}, {3,4}, {5,6}. Record 7 empties the oldest chunk, leaving
                // {3,4}, {5,6}, {7}, and that is what the reload puts into the ring.
                Assert.Equal(new[] { 3, 4, 5, 6, 7 }, Values(manager.GetDataSince(0, DataStorageType.Memory)));
            }
        }

        [Fact]
        public void FactoryRebuildsEntryFromItsBinaryForm()
        {
            AuditEntryPair pair = Entry(42, "SN-0123456789");
            var raw = new RawAuditEntryPair(MarshalHelp.FromManaged(pair.Header), MarshalHelp.FromManaged(pair.EventData));

            AuditEntryPair rebuilt = AuditFactory.GetManagedPair(raw);

            // With a 13-character serial, the serialized header is still expected to be 32 bytes
            // long.
            Assert.Equal(32, raw.HeaderData.Length);
            Assert.Equal(pair.Header, rebuilt.Header);
            Assert.Equal("SN-0123456789", AuditEntryHeader.ParseSerialNumber(raw.HeaderData));
            Assert.Equal(-42L, ((CounterAuditEntry)rebuilt.EventData).Extra);
        }

        [Fact]
        public void FactoryGivesNullForAShortHeader()
        {
            // A header one byte shorter than 32 is expected to make the factory return null rather
            // than throw.
            var raw = new RawAuditEntryPair(new byte[31], MarshalHelp.FromManaged(new CounterAuditEntry()));

            Assert.Null(AuditFactory.GetManagedPair(raw));
        }

        [Fact]
        public void FactoryGivesNullForUnregisteredEvent()
        {
            // Id 7999 has no delegate registered; its 4-byte body is all zeros and is never
            // interpreted.
            var header = new AuditEntryHeader(7999, 4, new DateTime(1000), "SN-1");
            var raw = new RawAuditEntryPair(MarshalHelp.FromManaged(header), new byte[4]);

            Assert.Null(AuditFactory.GetManagedPair(raw));
        }

        [Fact]
        public void StoresNotEnabledGiveNothingAndDisposedManagerThrows()
        {
            var manager = new AuditEventStorageManager();
            manager.EnableMemoryDatabase(10);
            manager.SavedEvent(Entry(1));

            // Only the memory store is enabled, so the File and Unknown reads are expected to
            // return empty arrays, not throw.
            Assert.Empty(manager.GetDataSince(0, DataStorageType.File));
            Assert.Empty(manager.GetDataSince(0, DataStorageType.Unknown));
            // GetLastData by serial gives null here, although an SN-1 entry sits in the memory
            // ring.
            Assert.Null(manager.GetLastData("SN-1"));

            manager.Dispose();
            // After Dispose, both writes and reads are expected to throw ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => manager.SavedEvent(Entry(2)));
            Assert.Throws<ObjectDisposedException>(() => manager.GetDataSince(0, DataStorageType.Memory));
        }
    }
}
