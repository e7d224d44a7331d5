using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using ValtaNix.Core;
using Xunit;

namespace ValtaNix.Service.Tests
{
    /// <summary>
    /// Runs ValtaNix.Service from the test output folder under mono-service (the README's start command), with the
    /// UPnP finder stand-in listing the decoder stand-in (127.0.0.3) and 127.0.0.4 (the stand-in a test starts and
    /// stops), and reaches it through DeviceControllerFactory.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public static readonly IPAddress EncoderAddress = IPAddress.Parse("127.0.0.2");
        public const string EncoderSerial = "E0000001";
        public const string DecoderSerial = "D0000001";
        public const string User = "admin";
        public const string Password = "DEFAULT_DEVICE_PASSWORD";

        private readonly string binDir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string lockFile = Path.Combine(Path.GetTempPath(), "valtanix-service-tests.lock");

        public ServiceFixture()
        {
            string configPath = Path.Combine(this.binDir, "ValtaNix.Service.exe.config");
            XDocument config = XDocument.Load(configPath);
            config.Descendants("add").Single(e => (string)e.Attribute("key") == "UpnpDeviceAddresses").SetAttributeValue("value", "127.0.0.3 127.0.0.4");
            // An hour: while the tests run, only a stop of the service saves the device store.
            config.Descendants("setting").Single(e => (string)e.Attribute("name") == "SaveDeviceStoreInterval").Element("value").Value = "3600000";
            config.Save(configPath);
            File.Delete(FileLocations.DevicesStoreXmlFilePath);
            this.Start();
        }

        public IDeviceController Controller
        {
            get { return DeviceControllerFactory.Instance; }
        }

        public static char[] Pw()
        {
            return Password.ToCharArray();
        }

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }

                Thread.Sleep(250);
            }

            return true;
        }

        public T Find<T>(string serial) where T : Device
        {
            return this.Controller.DeviceList.OfType<T>().FirstOrDefault(d => d.DeviceInfo != null && d.DeviceInfo.SerialNumber == serial);
        }

        /// <summary>The encoder stand-in, added by its address (TryContactDevice) when the service does not list it.</summary>
        public Encoder Encoder()
        {
            if (this.Find<Encoder>(EncoderSerial) == null)
            {
                this.Controller.TryContactDevice(EncoderAddress);
            }

            return this.Accessible<Encoder>(EncoderSerial);
        }

        /// <summary>The decoder stand-in, found by UPnP discovery.</summary>
        public Decoder Decoder()
        {
            return this.Accessible<Decoder>(DecoderSerial);
        }

        public T Accessible<T>(string serial) where T : Device
        {
            T device = null;
            Assert.True(WaitFor(() => (device = this.Find<T>(serial)) != null && device.Accessibility == DeviceAccessibility.Accessible && device.DeviceSettings != null, 30), serial + " not accessible");
            return device;
        }

        /// <summary>Stops the service (SIGTERM, as mono-service expects) and starts it again.</summary>
        public void Restart()
        {
            this.Stop();
            this.Start();
        }

        public void Dispose()
        {
            this.Stop();
        }

        public void Start()
        {
            string socket = Path.Combine(Path.GetTempPath(), "DeviceControllerChannel");
            File.Delete(socket);
            File.Delete(this.lockFile);
            Run("mono-service", "-d:" + this.binDir + " -l:" + this.lockFile + " -n:ValtaNix.Service ValtaNix.Service.exe");
            Assert.True(WaitFor(() => File.Exists(socket), 30), "service did not start");
            // The service opens its channel just before it publishes the controller factory on it.
            Assert.True(WaitFor(DeviceControllerFactory.Initialize, 10) && DeviceControllerFactory.Instance != null, "no controller");
        }

        public void Stop()
        {
            DeviceControllerFactory.Terminate();
            if (File.Exists(this.lockFile))
            {
                int pid = int.Parse(File.ReadAllText(this.lockFile).Trim());
                Run("kill", "-TERM " + pid);
                if (!WaitFor(() => !File.Exists(this.lockFile) && !Directory.Exists("/proc/" + pid), 30))
                {
                    Run("kill", "-KILL " + pid);
                    File.Delete(this.lockFile);
                }
            }
        }

        public static void Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
