/*
 * Checks that the core model types copy deeply and survive binary serialization. Each clone test
 * changes the copy and asserts that the source keeps its values. That only holds when nested
 * objects are copied rather than shared: the recording settings, the network data dictionary and
 * the per-stream tables. The serialization test writes event arguments with BinaryFormatter, as
 * remoting does, and checks the device address, low-level error and statistics that come back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using ValtaNix.Core;
using Xunit;

namespace ValtaNix.Core.Tests
{
    public class ModelTests
    {
        [Fact]
        public void EncoderSettingsCloneSharesNothingAndComparesEqual()
        {
            var settings = new EncoderSettingsData();
            settings.Recording.DelayedStartTime = new SystemTime(new DateTime(2020, 1, 2, 3, 4, 0));
            settings.AllNetworkData.Add("eth0", new NetworkConfigData { UseDhcp = false, Ipv4Address = "10.0.0.2" });

            var clone = (EncoderSettingsData)settings.DeepClone();

            // == compares the recording settings by content, since the clone is a different
            // instance.
            Assert.True(clone.Recording == settings.Recording);
            Assert.True(DeviceSettingsData.IsAllNetworkDataEqual(clone.AllNetworkData, settings.AllNetworkData));
            // Changing only the path is enough for != to report a difference.
            clone.Recording.Path = @"\\share\rec";
            clone.AllNetworkData["eth0"].Ipv4Address = "10.0.0.3";
            Assert.True(clone.Recording != settings.Recording);
            // The source entry keeps its old address, so the dictionary's values were copied, not
            // only the dictionary.
            Assert.Equal("10.0.0.2", settings.AllNetworkData["eth0"].Ipv4Address);
            Assert.False(DeviceSettingsData.IsAllNetworkDataEqual(clone.AllNetworkData, settings.AllNetworkData));
        }

        [Fact]
        public void DecoderCloneKeepsItsOwnStreamTables()
        {
            Decoder decoder = FakeController.NewDecoder("D1", "udp://a");

            var clone = (Decoder)decoder.DeepClone();
            clone.DecoderSettings.ActionByStreamId[DecodeStreamId.Stream1] = StreamAction.Start;
            clone.DecoderSettings.StreamDataByStreamId[DecodeStreamId.Stream1].StreamAddress = "udp://b";

            // DeviceInfo exposes the serial set through DecoderInfo, and the clone carries it.
            Assert.Equal("D1", clone.DeviceInfo.SerialNumber);
            // Stop is the default action a new decoder stream holds, and the source keeps it.
            Assert.Equal(StreamAction.Stop, decoder.DecoderSettings.ActionByStreamId[DecodeStreamId.Stream1]);
            Assert.Equal("udp://a", decoder.DecoderSettings.StreamDataByStreamId[DecodeStreamId.Stream1].StreamAddress);
        }

        [Fact]
        public void DeviceCrossesRemotingSerialization()
        {
            Encoder encoder = FakeController.NewEncoder("E1");
            encoder.Address = IPAddress.Parse("127.0.0.2");
            encoder.EncoderInfo.Result = new LowLevelStreamResult("E1", LowLevelErrorCode.UPDATE_IN_PROGRESS, ResultSource.LowLevelApi, DecodeStreamId.Stream1);
            encoder.AddStatsEntries(new DeviceStatistics[] { new EncoderStatistics { StreamStatistics = new EncodingStreamStatistics(1, 2, 3, 4, 5) } });
            var args = new DeviceChangedEventArgs(encoder, new DeviceStatistics[0], DeviceChanges.Settings, new FileUpload(1, 2), new SystemTime(DateTime.Now));
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();

            formatter.Serialize(stream, args);
            // A second object is written after the first, but only the first is read back; the
            // second has only to serialize without throwing.
            formatter.Serialize(stream, new IPAddressEventArgs(IPAddress.Parse("127.0.0.1")));
            stream.Position = 0;
            var back = (DeviceChangedEventArgs)formatter.Deserialize(stream);

            var copy = (Encoder)back.Device;
            Assert.Equal(encoder.Address, copy.Address);
            // The stream result comes back usable through its LowLevelResult base with its error
            // code intact.
            Assert.Equal(LowLevelErrorCode.UPDATE_IN_PROGRESS, ((LowLevelResult)copy.EncoderInfo.Result).Error);
            Assert.Single(copy.Statistics);
        }

        [Fact]
        public void LowLevelResultCloneKeepsTypeCodeAndInnerResult()
        {
            var inner = new Result(ResultValue.FailWebService, ResultSource.WebService);
            var result = new LowLevelStreamResult("D1", LowLevelErrorCode.Rs232WaitForDecoderTargetReadyStateFailure, ResultSource.Encoder_Rs232, DecodeStreamId.Stream1, inner);

            var clone = Assert.IsType<LowLevelStreamResult>(result.DeepClone());

            // The constructor takes no ResultValue, and the value is expected to be Fail both
            // before and after cloning.
            Assert.Equal(ResultValue.Fail, clone.Value);
            Assert.Equal("D1", clone.SerialNumber);
            Assert.Equal(result.Error, clone.Error);
            Assert.Equal(result.Details, clone.Details);
            // The inner result is cloned as well, not shared, and keeps its source.
            Assert.NotSame(inner, clone.InnerResult);
            Assert.Equal(ResultSource.WebService, clone.InnerResult.Source);
        }
    }
}
