/*
 * Tests failure paths of the service's own classes inside the test process: an FTP upload with no
 * server, a ping with no reply, concurrent add, remove and read on the device store, and the
 * handlers of a disposed supervisor. Each test bounds its wait with a time limit, so a hang shows
 * up as a failed assertion.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ValtaNix.Service.Tests
{
    /// <summary>
    /// Error paths the device jobs rest on, through the service's own classes in this process.
    /// </summary>
    public class SlipTests
    {
        [Fact]
        public void FtpUpload_ToAnAddressWithNoFtpServer_FailsInBoundedTime()
        {
            string local = Path.Combine(Path.GetTempPath(), "valtanix-ftp-slip.mp4");
            File.WriteAllBytes(local, new byte[1024]);

            // Runs on a task so the 60 s limit bounds the test even if SendFile never returns.
            Task<bool> upload = Task.Run(() => FtpCommunication.SendFile(local, "ftp://127.0.0.9/failsafe/x.mp4", null));

            Assert.True(upload.Wait(TimeSpan.FromSeconds(60)), "upload never gave up");
            Assert.False(upload.Result);
        }

        [Fact]
        public void PingThatEndsWithoutAReply_CountsAsAFailureAndReportsTheDeviceLost()
        {
            using (var store = new DevicesStore())
            using (var pinger = new DevicePinger(store))
            using (var lost = new ManualResetEventSlim())
            {
                // Subscribed before Start, so a loss reported on the first pings is not missed.
                pinger.DeviceLost += (s, e) => lost.Set();
                // Mono answers a ping to the IPv6 loopback with no reply (an error on .NET Framework).
                pinger.AddDevice("SN-PING", IPAddress.IPv6Loopback);
                pinger.Start();

                Assert.True(lost.Wait(TimeSpan.FromSeconds(20)));
            }
        }

        [Fact]
        public void LostDevice_RemovedWhileTheListIsRead_NeitherHangs()
        {
            using (var store = new DevicesStore())
            {
                var lost = new BasicDeviceInfo("SN-LOST", IPAddress.Loopback, Garvevik.Types.DeviceType.Unknown, DeviceDiscoveryState.Lost, DeviceLocation.WithinSameSubnet);
                bool removing = true;
                // The reader polls DeviceList until the flag clears; the Volatile read and write
                // make the loop see the change.
                Task reader = Task.Run(() => { while (Volatile.Read(ref removing)) { Assert.NotNull(store.DeviceList); } });
                Task remover = Task.Run(() =>
                {
                    // Each round adds the device and removes it at once, so RemoveDevice must find
                    // it 20000 times while the list is being read.
                    for (int i = 0; i < 20000; i++)
                    {
                        store.AddOrUpdateDevice(lost, null);
                        Assert.NotNull(store.RemoveDevice(lost.SerialNumber));
                    }
                });

                Assert.True(remover.Wait(TimeSpan.FromSeconds(30)), "remover hung");
                Volatile.Write(ref removing, false);
                Assert.True(reader.Wait(TimeSpan.FromSeconds(5)), "reader hung");
            }
        }

        [Fact]
        public void DisposedSupervisor_StopsItsContextMonitorsAndHearsNoOtherMonitor()
        {
            int failures = 0;
            // Interlocked keeps the count exact if failures are raised on several threads.
            EventHandler<EventArgs> count = (s, e) => Interlocked.Increment(ref failures);
            // Subscribed first, so it is called before the supervisor's handler.
            DeviceContextMonitor.ContactFailed += count;
            var store = new DevicesStore();
            var controller = new ServiceDeviceController();
            var supervisor = new DeviceSupervisor(store, new UpnpMonitor(), new DevicePinger(store), controller);
            try
            {
                supervisor.ContactDevice(IPAddress.Parse("127.0.0.9"), null);
                Assert.True(ServiceFixture.WaitFor(() => failures > 0, 10));
                supervisor.Dispose();
                // A failure handler already past its monitor's stop check may still finish.
                Thread.Sleep(500);
                // After the grace period, 4 s with no new failure shows the supervisor's monitors
                // have stopped.
                int afterDispose = failures;
                Thread.Sleep(4000);
                Assert.Equal(afterDispose, failures);

                // Another monitor keeps polling: a handler of the disposed supervisor would throw and end its polling.
                using (new DeviceContextMonitor("SN-OTHER", IPAddress.Parse("127.0.0.9")))
                {
                    // Requiring two more failures, not one, shows the other monitor kept polling
                    // after its first failure was handled.
                    Assert.True(ServiceFixture.WaitFor(() => failures > afterDispose + 1, 10));
                }
            }
            finally
            {
                // ContactFailed is static, so the counting handler must be removed or later tests
                // would keep calling it.
                DeviceContextMonitor.ContactFailed -= count;
                controller.Dispose();
            }
        }
    }
}
