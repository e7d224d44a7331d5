/*
 * Runs end-to-end checks, one per service job, against the ValtaNix.Service process that
 * ServiceFixture starts, through the IDeviceController from DeviceControllerFactory. All tests
 * share that one process through the "Service" collection, so xunit runs them one after another;
 * some tests stop or restart it. Changes are observed in two ways: polling the device list with
 * WaitFor, or collecting events into a BlockingCollection and taking from it with a timeout. Event
 * handlers are removed in finally so later tests do not receive them. Extra DeviceStandIn.dll
 * processes on other addresses serve the tests that lose a device.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ValtaNix.Core;
using Xunit;

namespace ValtaNix.Service.Tests
{
    using DeviceChangedEventArgs = ValtaNix.Core.DeviceChangedEventArgs;
    using DeviceChanges = ValtaNix.Core.DeviceChanges;

    /// <summary>
    /// One test per job of the service, through DeviceControllerFactory, against the device stand-in.
    /// </summary>
    [Collection("Service")]
    public class ServiceJobsTests
    {
        /// <summary>
        /// Injected by xunit; the same fixture instance serves every test of the collection.
        /// </summary>
        private readonly ServiceFixture service;

        public ServiceJobsTests(ServiceFixture service)
        {
            this.service = service;
        }

        private IDeviceController Controller
        {
            get { return this.service.Controller; }
        }

        private static string StandInDir
        {
            // The environment variable overrides the folder holding devices.log and the decoder's
            // failsafe files; otherwise a fixed folder under the temp path is used.
            get { return Environment.GetEnvironmentVariable("DEVICE_STANDIN_DIR") ?? Path.Combine(Path.GetTempPath(), "valtanix-devices"); }
        }

        [Fact]
        public void WithoutServiceInitializeFailsAndGivesNoInstance()
        {
            // With the service stopped, Initialize must fail, Instance must throw, and Terminate
            // still returns true. The finally block starts the service again so the following
            // tests have one.
            this.service.Stop();
            try
            {
                Assert.False(DeviceControllerFactory.Initialize());
                Assert.Throws<InvalidOperationException>(() => DeviceControllerFactory.Instance);
                Assert.True(DeviceControllerFactory.Terminate());
            }
            finally
            {
                this.service.Start();
            }
        }

        [Fact]
        public void AddDeviceByIp_ListsItWithInfoSettingsAndStatistics()
        {
            // Adds the encoder by address if the service does not list it yet, then waits until it
            // is accessible with settings.
            Encoder encoder = this.service.Encoder();

            Assert.Equal(ServiceFixture.EncoderAddress, encoder.Address);
            Assert.NotNull(encoder.EncoderInfo);
            Assert.NotNull(encoder.EncoderSettings);
            // Statistics can arrive after info and settings, so this polls for up to 20 seconds
            // instead of checking once.
            Assert.True(ServiceFixture.WaitFor(() => this.service.Find<Encoder>(ServiceFixture.EncoderSerial).Statistics.Count > 0, 20));
        }

        [Fact]
        public void UpnpDiscovery_AddsTheDeviceItsDescriptionNames()
        {
            Decoder decoder = this.service.Decoder();

            // The decoder is expected at the address the fixture configured for UPnP discovery.
            Assert.Equal(IPAddress.Parse("127.0.0.3"), decoder.Address);
            Assert.NotNull(decoder.DecoderInfo);
        }

        [Fact]
        public void DeviceChanged_FollowsAChangeOfSettings()
        {
            Encoder encoder = this.service.Encoder();
            var changes = new BlockingCollection<DeviceChangedEventArgs>();
            EventHandler<DeviceChangedEventArgs> handler = (s, e) => changes.Add(e);
            this.Controller.DeviceChanged += handler;
            try
            {
                EncoderSettingsData settings = encoder.EncoderSettings;
                // A GUID makes the name differ from any earlier run, so applying it must produce a
                // Settings change.
                settings.FriendlyName = "changed " + Guid.NewGuid().ToString("N");
                Assert.True(this.Controller.Apply(encoder, settings, ServiceFixture.User, ServiceFixture.Pw()).IsCompleteSuccess());

                DeviceChangedEventArgs change;
                do
                {
                    Assert.True(changes.TryTake(out change, TimeSpan.FromSeconds(20)), "no DeviceChanged");
                }
                while (!change.Changes.HasFlag(DeviceChanges.Settings) || change.Device.DeviceInfo.SerialNumber != ServiceFixture.EncoderSerial);
                Assert.Equal(settings.FriendlyName, change.Device.DeviceSettings.FriendlyName);
            }
            finally
            {
                this.Controller.DeviceChanged -= handler;
            }
        }

        [Fact]
        public void ContactingAnAddressNothingAnswers_RaisesDeviceContactFailedOnceForEachTry()
        {
            var failed = new BlockingCollection<IPAddress>();
            EventHandler<IPAddressEventArgs> handler = (s, e) => failed.Add(e.Address);
            this.Controller.DeviceContactFailed += handler;
            try
            {
                // Nothing listens on this loopback address, so contact must fail.
                this.Controller.TryContactDevice(IPAddress.Parse("127.0.0.9"));

                IPAddress address;
                Assert.True(failed.TryTake(out address, TimeSpan.FromSeconds(20)), "no DeviceContactFailed");
                Assert.Equal(IPAddress.Parse("127.0.0.9"), address);
                System.Threading.Thread.Sleep(5000);
                // Five quiet seconds after the first report show that one try produces exactly one
                // DeviceContactFailed, not a repeating series.
                Assert.Empty(failed);

                // The later request (its own IPAddress instance) finds the same monitor, which tries again.
                this.Controller.TryContactDevice(IPAddress.Parse("127.0.0.9"));
                Assert.True(failed.TryTake(out address, TimeSpan.FromSeconds(20)), "a later try is not reported");
            }
            finally
            {
                this.Controller.DeviceContactFailed -= handler;
            }
        }

        /// <summary>
        /// Starts a second device stand-in beside the one .ci/run starts.
        /// </summary>
        private static Process StartStandIn(string encoder, string decoder, string encoderSerial, string decoderSerial)
        {
            // Each extra process gets its own folder, with a failsafe subfolder, used as the FTP
            // root of both its encoder and its decoder.
            string dir = Path.Combine(Path.GetTempPath(), "valtanix-" + encoderSerial);
            Directory.CreateDirectory(Path.Combine(dir, "failsafe"));
            // The DLL path is quoted so a folder containing spaces still forms one argument.
            return Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(StandInDir, "app", "DeviceStandIn.dll") + "\" encoder=" + encoder +
                " decoder=" + decoder + " encoderSerial=" + encoderSerial + " decoderSerial=" + decoderSerial +
                " encoderFtpRoot=" + dir + " decoderFtpRoot=" + dir) { UseShellExecute = false });
        }

        [Fact]
        public void LostDevice_IsMarkedLostThenRemoved()
        {
            Process standIn = StartStandIn("127.0.0.4", "127.0.0.5", "E0000004", "D0000005");
            try
            {
                // Waiting for accessibility first ensures that the later Lost state comes from the
                // kill, not from a device that never appeared.
                Encoder lost = this.service.Accessible<Encoder>("E0000004");
                standIn.Kill();
                Assert.True(ServiceFixture.WaitFor(() => this.service.Find<Encoder>("E0000004").Accessibility == DeviceAccessibility.Lost, 30));

                Assert.True(this.Controller.RemoveDevice(lost).IsSuccess);
                // Removal is reported as success at once, but the list is polled because the
                // device disappears from it only later.
                Assert.True(ServiceFixture.WaitFor(() => this.service.Find<Encoder>("E0000004") == null, 10));
            }
            finally
            {
                if (!standIn.HasExited)
                {
                    standIn.Kill();
                }
            }
        }

        /// <summary>
        /// Needs root and iproute2: the device stand-in answers on a spare address of this machine's subnet, added to
        /// lo and deleted again, so that it stops answering ping (every 127.x address answers).
        /// </summary>
        [Fact]
        public void DeviceLostByPing_IsMarkedLostAndTheServiceKeepsRunning()
        {
            // Takes the first non-loopback IPv4 address of this machine; First throws when there
            // is none.
            UnicastIPAddressInformation local = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .First(u => u.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(u.Address));
            uint broadcast = Matrox.Utilities.IPAddressHelper.IPAddressToValue(local.Address) | ~Matrox.Utilities.IPAddressHelper.IPAddressToValue(local.IPv4Mask);
            // Tries broadcast - 1 down to broadcast - 20 and keeps the first address not in use.
            // HostToNetworkOrder followed by GetBytes lays the octets out most significant first
            // on any host, so 0xC0A801FE becomes 192.168.1.254.
            IPAddress spare = Enumerable.Range(1, 20).Select(i => new IPAddress(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)(broadcast - i)))))
                .First(a => !Matrox.Utilities.IPAddressHelper.IsIPAddressInUse(a));
            // Adding a /32 address to lo needs root; it lets the process bind to this address.
            ServiceFixture.Run("ip", "addr add " + spare + "/32 dev lo");
            Process standIn = StartStandIn(spare.ToString(), "127.0.0.6", "E0000006", "D0000006");
            try
            {
                this.Controller.TryContactDevice(spare);
                Encoder lost = this.service.Accessible<Encoder>("E0000006");
                standIn.Kill();
                // Deleting the address after the kill makes pings to it go unanswered.
                ServiceFixture.Run("ip", "addr del " + spare + "/32 dev lo");

                Assert.True(ServiceFixture.WaitFor(() => this.service.Find<Encoder>("E0000006").Accessibility == DeviceAccessibility.Lost, 40));
                Assert.True(this.Controller.RemoveDevice(lost).IsSuccess);
                Assert.True(ServiceFixture.WaitFor(() => this.service.Find<Encoder>("E0000006") == null, 10));
            }
            finally
            {
                if (!standIn.HasExited)
                {
                    standIn.Kill();
                }

                // Run ignores the exit code, so repeating the deletion after a successful test
                // does not fail it.
                ServiceFixture.Run("ip", "addr del " + spare + "/32 dev lo");
            }
        }

        [Fact]
        public void EncoderApply_StartsAndStopsEncodingAndRecording()
        {
            // The encoder is fetched anew each round, so each Apply starts from the settings the
            // service currently lists.
            foreach (StreamAction action in new[] { StreamAction.Start, StreamAction.Stop })
            {
                Encoder encoder = this.service.Encoder();
                EncoderSettingsData settings = encoder.EncoderSettings;
                settings.Action = action;
                // Recording is enabled only together with Start, and the wait below checks both
                // values.
                settings.Recording.Enable = action == StreamAction.Start;

                Assert.True(this.Controller.Apply(encoder, settings, ServiceFixture.User, ServiceFixture.Pw()).IsCompleteSuccess());
                Assert.True(ServiceFixture.WaitFor(() =>
                {
                    EncoderSettingsData now = this.service.Find<Encoder>(ServiceFixture.EncoderSerial).EncoderSettings;
                    return now.Action == action && now.Recording.Enable == (action == StreamAction.Start);
                }, 20));
            }
        }

        [Fact]
        public void DecoderApply_StartsDecodingWithPlayAndStopsIt()
        {
            foreach (StreamAction action in new[] { StreamAction.Play, StreamAction.Stop })
            {
                Decoder decoder = this.service.Decoder();
                DecoderSettingsData settings = decoder.DecoderSettings;
                settings.ActionByStreamId[DecodeStreamId.Stream1] = action;
                // FailsafeDelay and Brightness grow each round, so the polled condition can tell
                // this Apply apart from the previous one.
                settings.FailsafeDelay = settings.FailsafeDelay + 1;
                settings.DecoderVideoOut.Procamps.Brightness = settings.DecoderVideoOut.Procamps.Brightness + 1;

                Assert.True(this.Controller.Apply(decoder, settings, ServiceFixture.User, ServiceFixture.Pw()).IsCompleteSuccess());
                Assert.True(ServiceFixture.WaitFor(() =>
                {
                    Decoder now = this.service.Find<Decoder>(ServiceFixture.DecoderSerial);
                    return now.DecoderSettings.FailsafeDelay == settings.FailsafeDelay &&
                        now.DecoderSettings.DecoderVideoOut.Procamps.Brightness == settings.DecoderVideoOut.Procamps.Brightness &&
                        (now.DecoderInfo.State == DecoderState.Decoding) == (action == StreamAction.Play);
                }, 20));
            }
        }

        [Fact]
        public void NetworkSettings_AreAppliedWithTheDeviceSettings()
        {
            Encoder encoder = this.service.Encoder();
            EncoderSettingsData settings = encoder.EncoderSettings;
            // Uses whichever network port the settings list first.
            string port = settings.AllNetworkData.Keys.First();
            string dnsName = "enc-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            settings.AllNetworkData[port].DnsName = dnsName;

            Assert.True(this.Controller.Apply(encoder, settings, ServiceFixture.User, ServiceFixture.Pw()).IsCompleteSuccess());
            Assert.True(ServiceFixture.WaitFor(() =>
                this.service.Find<Encoder>(ServiceFixture.EncoderSerial).EncoderSettings.AllNetworkData[port].DnsName == dnsName, 20));
        }

        [Fact]
        public void Reboot_ReachesTheDevice()
        {
            Decoder decoder = this.service.Decoder();
            // Counts this decoder's reboot lines in devices.log; the file is read again on each
            // call.
            Func<int> reboots = () => File.ReadAllLines(Path.Combine(StandInDir, "devices.log")).Count(line => line.Contains(ServiceFixture.DecoderSerial + ": rebooted"));
            int before = reboots();

            Assert.True(this.Controller.Reboot(decoder, ServiceFixture.User, ServiceFixture.Pw()).IsSuccess);
            // No polling: the reboot line must already be logged when Reboot returns.
            Assert.Equal(before + 1, reboots());
        }

        [Fact]
        public void DeviceTime_IsSetToNowAndToAUserDefinedTime()
        {
            Encoder encoder = this.service.Encoder();
            var times = new BlockingCollection<DeviceChangedEventArgs>();
            // Keeps only events that carry a device time and come from this encoder. Equals
            // compares address values, since the event's IPAddress is a separate instance.
            EventHandler<DeviceChangedEventArgs> handler = (s, e) => { if (e.DeviceTime != null && e.Device.Address.Equals(encoder.Address)) times.Add(e); };
            this.Controller.DeviceChanged += handler;
            try
            {
                Assert.True(this.Controller.SetCurrentDateTimeToDevice(encoder, ServiceFixture.User, ServiceFixture.Pw()).IsSuccess);
                var wanted = new DateTime(2031, 5, 6, 7, 8, 9);
                Assert.True(this.Controller.SetUserDefinedDateTime(encoder, new SystemTime(wanted), ServiceFixture.User, ServiceFixture.Pw()).IsSuccess);

                DeviceChangedEventArgs change;
                do
                {
                    Assert.True(times.TryTake(out change, TimeSpan.FromSeconds(20)), "no device time");
                }
                while (change.DeviceTime.DateTime.Year != 2031);
            }
            finally
            {
                this.Controller.DeviceChanged -= handler;
            }
        }

        [Fact]
        public void FailsafeFiles_AreUploadedDeletedAndAllDeleted()
        {
            Decoder decoder = this.service.Decoder();
            string failsafe = Path.Combine(StandInDir, "decoder", "failsafe");
            string[] names = { "one.mp4", "two.mp4" };
            foreach (string name in names)
            {
                string local = Path.Combine(Path.GetTempPath(), name);
                File.WriteAllBytes(local, new byte[4096]);
                Assert.True(this.Controller.UploadFailsafeFile(decoder, local, ServiceFixture.User, ServiceFixture.Pw()).IsCompleteSuccess());
                // Upload is expected to finish before the call returns, with the full 4096 bytes
                // in the decoder's failsafe folder.
                Assert.Equal(4096, new FileInfo(Path.Combine(failsafe, name)).Length);
            }

            Assert.True(this.Controller.DeleteFailsafeFile(decoder, "one.mp4", ServiceFixture.User, ServiceFixture.Pw()).IsCompleteSuccess());
            Assert.False(File.Exists(Path.Combine(failsafe, "one.mp4")));
            Assert.True(File.Exists(Path.Combine(failsafe, "two.mp4")));

            Assert.True(this.Controller.DeleteAllFailsafeFiles(decoder, ServiceFixture.User, ServiceFixture.Pw()).IsCompleteSuccess());
            Assert.Empty(Directory.GetFiles(failsafe));
        }

        [Fact]
        public void UserRoleAndPassword_ChangeIsEnforcedAndAWrongPasswordRefused()
        {
            Decoder decoder = this.service.Decoder();
            UserRole role;
            Assert.True(this.Controller.GetUserRoleOnDevice(decoder, ServiceFixture.User, ServiceFixture.Pw(), out role).IsSuccess);
            Assert.Equal(UserRole.Administrator, role);

            // The finally block below restores the fixture's password, which every other test
            // sends.
            Assert.True(this.Controller.ChangeDevicePassword(decoder, ServiceFixture.User, ServiceFixture.Pw(), "n3w".ToCharArray()).IsSuccess);
            try
            {
                // After the change, the old password must be refused as bad credentials while the
                // new one works.
                Assert.Equal(ResultValue.FailBadCredentials, this.Controller.SetCurrentDateTimeToDevice(decoder, ServiceFixture.User, ServiceFixture.Pw()).Value);
                Assert.True(this.Controller.SetCurrentDateTimeToDevice(decoder, ServiceFixture.User, "n3w".ToCharArray()).IsSuccess);
            }
            finally
            {
                Assert.True(this.Controller.ChangeDevicePassword(decoder, ServiceFixture.User, "n3w".ToCharArray(), ServiceFixture.Pw()).IsSuccess);
            }
        }

        [Fact]
        public void FixedVideoModes_AreReadFromVideoModeList()
        {
            Assert.NotEmpty(this.Controller.FixedVideoParametersCollection);
            // Every fixed video mode must have a positive pixel clock.
            Assert.All(this.Controller.FixedVideoParametersCollection, mode => Assert.True(mode.PixelClock > 0));
        }

        [Fact]
        public void KnownDevices_AreKeptAcrossARestartAndARemovalToo()
        {
            // Makes sure the encoder is known before the first restart.
            this.service.Encoder();

            this.service.Restart();

            // The device is looked up right after the restart without waiting for accessibility,
            // so it must come from the saved store.
            Assert.NotNull(this.service.Find<Encoder>(ServiceFixture.EncoderSerial));
            Assert.True(this.Controller.RemoveDevice(this.service.Accessible<Encoder>(ServiceFixture.EncoderSerial)).IsSuccess);

            this.service.Restart();

            // The removal before the second restart must also be saved: the encoder stays gone.
            Assert.Null(this.service.Find<Encoder>(ServiceFixture.EncoderSerial));
        }
    }
}
