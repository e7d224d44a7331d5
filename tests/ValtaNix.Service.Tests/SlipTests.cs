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
                pinger.DeviceLost += (s, e) => lost.Set();
                // Mono answers a ping to the IPv6 loopback with no reply (an error on .NET Framework).
                pinger.AddDevice("SN-PING", IPAddress.IPv6Loopback);
                pinger.Start();

                Assert.True(lost.Wait(TimeSpan.FromSeconds(20)));
            }
        }
    }
}
