using System;
using System.IO;
using ValtaNix.Core;
using Xunit;

namespace ValtaNix.Core.Tests
{
    public class DeviceControllerFactoryTests
    {
        [Fact]
        public void WithoutServiceInitializeFailsAndGivesNoInstance()
        {
            // Mono's IPC channel is the socket /tmp/DeviceControllerChannel: while a service runs
            // (another test project may publish one), there is no failure path to see.
            if (File.Exists(Path.Combine(Path.GetTempPath(), "DeviceControllerChannel")))
            {
                return;
            }

            bool initialized = DeviceControllerFactory.Initialize();

            Assert.False(initialized);
            Assert.Throws<InvalidOperationException>(() => DeviceControllerFactory.Instance);
            Assert.True(DeviceControllerFactory.Terminate());
        }
    }
}
