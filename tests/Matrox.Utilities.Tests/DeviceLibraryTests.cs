/*
 * Tests for the Matrox.Utilities device library: the daemon timer, parfile tag parsing, the
 * device.xml and settings.xml readers, the web credentials file, the log writer, the named-event
 * watchdog and process execution. Tests needing files at fixed device paths go through
 * WithDeviceFile, which restores the machine afterward. The others use unique temporary paths or
 * names and remove them, so runs do not collide.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Timers;
using Matrox.Utilities.Device;
using Xunit;

namespace Matrox.Utilities.Tests
{
	public class DeviceLibraryTests
	{
		private class CountingDaemon : DaemonBase
		{
			/// <summary>
			/// A manual-reset event stays set once signalled, so the wait succeeds even if the
			/// timer fired before WaitOne was called.
			/// </summary>
			public readonly ManualResetEvent Checked = new ManualResetEvent(false);

			public CountingDaemon() : base("Counting", 20)
			{
			}

			protected override void ElapsedTimerCallback(object sender, ElapsedEventArgs args)
			{
				this.Checked.Set();
			}
		}

		[Fact]
		public void DaemonHealthCheckRunsOnTheTimer()
		{
			var daemon = new CountingDaemon();
			// Construction alone must start the base class's timer; the test allows 2000 ms for
			// the override to be reached.
			Assert.True(daemon.Checked.WaitOne(2000));
		}

		[Fact]
		public void ParfileTagsAreReadFollowingGotoUpToTheChecksum()
		{
			// Written layout: 4 zero bytes, 0x412E and 3 as ushorts, then tags of ushort id, byte
			// length and data. The header ends at offset 8, the serial tag (2+1+9) at 20 and the
			// goto tag (2+1+2) at 25, so 39 zero bytes pad to 64, where the goto points.
			var file = Path.GetTempFileName();
			using (var writer = new BinaryWriter(File.Create(file)))
			{
				writer.Write(new byte[4]);
				writer.Write((ushort)0x412E);
				writer.Write((ushort)3);
				// The trailing NUL and x check that the serial ends at the first NUL, giving
				// SN-0042.
				WriteTag(writer, TagIdentifier.TAG_SERIALNO, "SN-0042\0x");
				WriteTag(writer, TagIdentifier.TAG_GOTO, BitConverter.GetBytes((ushort)64));
				writer.Write(new byte[64 - writer.BaseStream.Position]);
				WriteTag(writer, TagIdentifier.TAG_PCBINFO, "REV B1\0");
				WriteTag(writer, TagIdentifier.TAG_CHECKSUM, new byte[] { 1, 2 });
				WriteTag(writer, TagIdentifier.TAG_SKU, "P1234567\0");
			}

			// Load is non-public and static, so it is called through reflection with the file path
			// as its only argument.
			typeof(GarvevikParfile).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { file });

			Assert.Equal("SN-0042", GarvevikParfile.SerialNumber);
			Assert.Equal("REV B1", GarvevikParfile.PCBRevision);
			// The SKU tag lies after the checksum tag, so an empty SKU shows that reading stops at
			// the checksum.
			Assert.Equal(string.Empty, GarvevikParfile.ProductSKU);
			File.Delete(file);
		}

		private static void WriteTag(BinaryWriter writer, TagIdentifier tag, string text)
		{
			WriteTag(writer, tag, System.Text.Encoding.ASCII.GetBytes(text));
		}

		private static void WriteTag(BinaryWriter writer, TagIdentifier tag, byte[] data)
		{
			writer.Write((ushort)tag);
			writer.Write((byte)data.Length);
			writer.Write(data);
		}

		[Fact]
		public void StaticInfoIsReadFromDeviceXmlBesideTheAssembly()
		{
			// The runner may shadow-copy the library: lay device.xml beside the copy that is loaded.
			string folder = Path.GetDirectoryName(typeof(DeviceStaticInfoSource).Assembly.Location);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.xml"), Path.Combine(folder, "device.xml"), true);
			Assert.Equal("E-1234", DeviceStaticInfoSource.SerialNumber);
			Assert.Equal("2.1.0", DeviceStaticInfoSource.FirmwareRevision);
			Assert.Equal("Encoder", DeviceStaticInfoSource.DeviceType);
		}

		/// <summary>
		/// Runs the test with the device file at path (a fixed path of the library) holding content, then leaves
		/// the machine as it was: the file that was there, or no file and none of the folders made for it.
		/// </summary>
		private static void WithDeviceFile(string path, string content, Action test)
		{
			byte[] saved = File.Exists(path) ? File.ReadAllBytes(path) : null;
			string madeFolder = null;
			// Walks up to the first existing folder and keeps the topmost missing one. For
			// /rw/config/settings.xml with no /rw, madeFolder ends as /rw, which cleanup deletes
			// with its contents. This must run before CreateDirectory makes them all exist.
			for (string folder = Path.GetDirectoryName(path); !Directory.Exists(folder); folder = Path.GetDirectoryName(folder))
			{
				madeFolder = folder;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
			try
			{
				test();
			}
			finally
			{
				if (saved != null)
				{
					File.WriteAllBytes(path, saved);
				}
				else if (madeFolder != null)
				{
					Directory.Delete(madeFolder, true);
				}
				else
				{
					File.Delete(path);
				}
			}
		}

		[Fact]
		public void ReadOnlySettingsAreKeyedByElementPathAndFallBackToDefaults()
		{
			WithDeviceFile("/rw/config/settings.xml", "<config><none/><net><port>8080</port><secure>true</secure></net><name>abc</name><name>def</name><ratio>0.5</ratio></config>", () =>
			{
				// A decimal comma culture still reads the file's dots.
				var culture = Thread.CurrentThread.CurrentCulture;
				// Only the decimal read runs under de-DE; the culture is put back before the other
				// reads.
				Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				Assert.Equal(0.5, ReadOnlySettings.Get("config/ratio", 1.0));
				Thread.CurrentThread.CurrentCulture = culture;
				Assert.Equal(8080, ReadOnlySettings.Get("config/net/port", 80));
				Assert.True(ReadOnlySettings.Get("config/net/secure", false));
				// config/name occurs twice and holds text, so the default 7 comes back.
				// config/port does not exist, since port sits under net, so the string default is
				// used.
				Assert.Equal(7, ReadOnlySettings.Get("config/name", 7));
				Assert.Equal("none", ReadOnlySettings.Get("config/port", "none"));
			});
		}

		[Fact]
		public void WebUserIsTheNameOnTheFirstLineOfTheCredentialsFile()
		{
			WithDeviceFile(DeviceHelper.ApacheCredentialsFilePath, "operator:$apr1$hash\nsecond:$apr1$other\n", () =>
			{
				Assert.Equal("operator", DeviceHelper.GetExistingWebUsername());
				// An empty name before the colon yields null, not an empty string.
				File.WriteAllText(DeviceHelper.ApacheCredentialsFilePath, ":nouser\n");
				Assert.Null(DeviceHelper.GetExistingWebUsername());
			});
		}

		[Fact]
		public void LogMessagesAreAppendedWithTheirSource()
		{
			// Uses a fresh folder under the temp path: the log writes must create it, and deleting
			// it afterward leaves nothing behind.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "test.log");
			SolvitraLog.LogConfig = new SolvitraLogConfig(path, "Tester");
			SolvitraLog.Write("first");
			SolvitraLog.Write("second");

			string[] lines = File.ReadAllLines(path);
			Assert.Equal(2, lines.Length);
			Assert.EndsWith("Tester: second", lines[1]);
			Directory.Delete(Path.GetDirectoryName(path), true);
		}

		[Fact]
		public void WatchdogAnswersAliveRequestsAndCleansUpOnStop()
		{
			string name = "test" + Guid.NewGuid().ToString("N");
			bool cleaned = false;
			using (var listener = new WatchdogListener(name, () => cleaned = true, () => true))
			{
				var run = new Thread(listener.Run);
				run.Start();
				// Each step sets one named event and waits up to 2 s for the reply. AliveRequest
				// brings LifeSign, and StopProcess brings CleanupDone, after which Run returns and
				// the cleanup callback has run.
				EventWaitHandle.OpenExisting("Solvitra.Watchdog.AliveRequest." + name).Set();
				Assert.True(EventWaitHandle.OpenExisting("Solvitra.Watchdog.LifeSign." + name).WaitOne(2000));

				EventWaitHandle.OpenExisting("Solvitra.Watchdog.StopProcess." + name).Set();
				Assert.True(EventWaitHandle.OpenExisting("Solvitra.Watchdog.CleanupDone." + name).WaitOne(2000));
				Assert.True(run.Join(2000));
				Assert.True(cleaned);
			}
		}

		[Fact]
		public void ProcessExitCodeIsReturnedWhenWaitingAndOneWhenItCannotStart()
		{
			// A program that cannot start is logged: here, not under /rw/log.
			string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "test.log");
			SolvitraLog.LogConfig = new SolvitraLogConfig(log, "Tester");
			Assert.Equal(3, DeviceHelper.ExecuteProcess("/bin/sh", "-c \"exit 3\"", ProcessStartType.Wait));
			Assert.Equal(1, DeviceHelper.ExecuteProcess("/nonexistent/program", string.Empty, ProcessStartType.Wait));
			// More output than the pipe holds: the wait ends all the same.
			var flood = System.Threading.Tasks.Task.Run(() => DeviceHelper.ExecuteProcess("/usr/bin/seq", "200000", ProcessStartType.Wait));
			Assert.True(flood.Wait(10000));
			Assert.Equal(0, flood.Result);
			Directory.Delete(Path.GetDirectoryName(log), true);
		}
	}
}
