/*
 * Tests CoreDeviceController against FakeController, whose Calls counter shows whether a request
 * got past the controller's own checks. Invalid requests must fail before any service call: a
 * Start on a decoder stream, an empty stream address, an out-of-range recording duration, a
 * delayed recording start and a device without a serial. A missing service gives OperationFailed,
 * and a RemotingException from the service becomes a RemotingFailed result from the Core source.
 * The last test calls the event handlers directly and checks the local device list they keep.
 */
using System.Linq;
using System.Net;
using System.Threading;
using ValtaNix.Core;
using Xunit;

namespace ValtaNix.Core.Tests
{
    public class CoreDeviceControllerTests
    {
        /// <summary>
        /// Every controller call takes the password as a char array.
        /// </summary>
        private static readonly char[] Password = "pw".ToCharArray();

        [Fact]
        public void DecoderApplyIsForwardedToTheService()
        {
            var service = new FakeController();
            var controller = new CoreDeviceController(service);
            Decoder decoder = FakeController.NewDecoder("D1", "udp://127.0.0.1:5000");

            // Settings as NewDecoder builds them pass validation, and the single success from the
            // service becomes the whole collection.
            ResultCollection results = controller.Apply(decoder, decoder.DecoderSettings, "admin", Password);

            Assert.Equal(1, service.Calls);
            Assert.True(results.IsCompleteSuccess());
        }

        [Fact]
        public void DecoderApplyWithStartIsRefusedBeforeTheService()
        {
            var service = new FakeController();
            var controller = new CoreDeviceController(service);
            Decoder decoder = FakeController.NewDecoder("D1", "udp://127.0.0.1:5000");
            // A Start action on a decoder stream is expected to be refused with a DeviceResult
            // that carries the decoder's serial.
            decoder.DecoderSettings.ActionByStreamId[DecodeStreamId.Stream1] = StreamAction.Start;

            ResultCollection results = controller.Apply(decoder, decoder.DecoderSettings, "admin", Password);

            Assert.Equal(0, service.Calls);
            DeviceResult refused = Assert.IsType<DeviceResult>(results.Single());
            Assert.Equal(ResultValue.InvalidParameters, refused.Value);
            Assert.Equal("D1", refused.SerialNumber);
        }

        [Fact]
        public void DecoderApplyWithoutStreamAddressIsRefused()
        {
            var service = new FakeController();
            var controller = new CoreDeviceController(service);
            // An address made only of whitespace counts as missing.
            Decoder decoder = FakeController.NewDecoder("D1", " ");

            ResultCollection results = controller.Apply(decoder, decoder.DecoderSettings, "admin", Password);

            Assert.Equal(0, service.Calls);
            Assert.True(results.IsTotalFailure());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(86400)]
        public void EncoderRecordingDurationOutOfRangeIsRefused(int seconds)
        {
            var service = new FakeController();
            var controller = new CoreDeviceController(service);
            Encoder encoder = FakeController.NewEncoder("E1");
            encoder.EncoderSettings.Recording.Enable = true;
            encoder.EncoderSettings.Recording.MaxFileDuration = seconds;

            ResultCollection results = controller.Apply(encoder, encoder.EncoderSettings, "admin", Password);

            Assert.Equal(0, service.Calls);
            Assert.Equal(ResultValue.InvalidParameters, results.Single().Value);
        }

        [Fact]
        public void DelayedRecordingRefusesStartWhileNoneIsInProgress()
        {
            var service = new FakeController();
            service.Devices.Add(FakeController.NewEncoder("E1"));
            var controller = new CoreDeviceController(service);
            // Fills the controller's list from the service first. The request then starts a
            // delayed recording on the listed encoder, which has none in progress, and that must
            // fail without a service call.
            controller.PopulateDeviceList();
            Encoder encoder = FakeController.NewEncoder("E1");
            encoder.EncoderSettings.Recording.Enable = true;
            encoder.EncoderSettings.Recording.MaxFileDuration = 3600;
            encoder.EncoderSettings.Recording.IsDelayed = true;
            encoder.EncoderSettings.Action = StreamAction.Start;

            ResultCollection results = controller.Apply(encoder, encoder.EncoderSettings, "admin", Password);

            Assert.Equal(0, service.Calls);
            Assert.True(results.IsFailurePresent());
        }

        [Fact]
        public void DeviceWithoutSerialIsRefused()
        {
            var service = new FakeController();
            var controller = new CoreDeviceController(service);

            // An empty serial is refused as InvalidParameters before anything reaches the service.
            Result result = controller.Reboot(FakeController.NewEncoder(""), "admin", Password);

            Assert.Equal(0, service.Calls);
            Assert.Equal(ResultValue.InvalidParameters, result.Value);
        }

        [Fact]
        public void WithoutServiceCallsFailAndRoleStaysUndefined()
        {
            var controller = new CoreDeviceController(null);
            UserRole role;

            // The controller is built without a service, so this call cannot reach one.
            Result result = controller.GetUserRoleOnDevice(FakeController.NewEncoder("E1"), "admin", Password, out role);

            Assert.Equal(ResultValue.OperationFailed, result.Value);
            // The out role is still assigned Undefined when the call fails.
            Assert.Equal(UserRole.Undefined, role);
        }

        [Fact]
        public void RemotingFailureBecomesAResult()
        {
            var service = new FakeController { Broken = true };
            var controller = new CoreDeviceController(service);

            // Broken makes the service throw. The controller is expected to catch the exception
            // and report it as a result instead of rethrowing.
            ResultCollection results = controller.DeleteAllFailsafeFiles(FakeController.NewDecoder("D1", "x"), "admin", Password);

            Assert.Equal(ResultValue.RemotingFailed, results.Single().Value);
            Assert.Equal(ResultSource.Core, results.Single().Source);
        }

        [Fact]
        public void ServiceEventsKeepTheLocalDeviceListCurrent()
        {
            var controller = new CoreDeviceController(new FakeController());
            Encoder encoder = FakeController.NewEncoder("E1");
            var raised = new ManualResetEventSlim();
            // The wait with a timeout below allows for the event being raised on another thread.
            controller.DeviceChanged += (s, e) => raised.Set();

            controller.DeviceListChangedHandler(this, new DeviceListChangedEventArgs(encoder, new DeviceStatistics[0], DeviceListChange.Added));
            Encoder changed = FakeController.NewEncoder("E1");
            changed.Accessibility = DeviceAccessibility.Accessible;
            changed.Address = IPAddress.Loopback;
            changed.EncoderSettings.FriendlyName = "not flagged";
            // Only the Accessibility flag is set, so accessibility and address are copied into the
            // listed device. The changed friendly name is not.
            controller.DeviceChangedHandler(this, new DeviceChangedEventArgs(changed, new DeviceStatistics[0], DeviceChanges.Accessibility, null, null));

            Device listed = controller.DeviceList.Single();
            Assert.Equal(DeviceAccessibility.Accessible, listed.Accessibility);
            Assert.Equal(IPAddress.Loopback, listed.Address);
            // The friendly name keeps its empty default because the Settings flag was not raised.
            Assert.Equal(string.Empty, listed.DeviceSettings.FriendlyName);
            Assert.True(raised.Wait(5000));

            // Removal matches the listed device by the same encoder, and null statistics are
            // accepted.
            controller.DeviceListChangedHandler(this, new DeviceListChangedEventArgs(encoder, null, DeviceListChange.Removed));
            Assert.Empty(controller.DeviceList);
        }
    }
}
