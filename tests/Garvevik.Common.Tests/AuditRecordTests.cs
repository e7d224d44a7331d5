/*
 * Round-trip tests for audit records from three namespaces. Each record from Records is turned
 * into bytes by MarshalHelp.FromManaged; the byte count must match the type's static BinarySize,
 * and the type's static RecreateObjectFromBinary must rebuild a separate object that is equal and
 * hashes alike. Both static members are reached by reflection, so one theory covers every listed
 * type. Two facts then check that the watchdog record keeps its process name and timestamp, and
 * that display records compare by value down to nested fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Garvevik.Common;
using Garvevik.Decoder.Common;
using Garvevik.Encoder.Common;
using Matrox.Utilities;
using Xunit;
using T = Garvevik.Common.GarvevikTypes;

namespace Garvevik.Common.Tests
{
    public class AuditRecordTests
    {
        private static T.VideoMode Mode1080p60()
        {
            return new T.VideoMode { FrameSize = new T.Size(1920, 1080), FrameRate = 60, Interlaced = true };
        }

        /// <summary>
        /// Returns a newly built value on every call, so entry and same below are two separate
        /// instances and their equality can only come from comparing values.
        /// </summary>
        private static DisplayParameters Display()
        {
            return new DisplayParameters
            {
                Port = T.VideoOutPort.Vga, Enable = true, UsePreferredMode = true,
                VideoParam = new T.VideoParameters { Mode = Mode1080p60(), PixelClock = 148500, VerticalSync = 5 },
                ProcAmp = new T.ProcAmp { Presence = T.ProcAmpPresence.HuePresent, Brightness = 50, Hue = -7 },
                ScalingType = Scaling.Fit, Pivot = T.Pivot.By90Degrees, Flip = T.Flip.Vertical,
                ParametersPresents = PresentDisplayParameters.AllPresent
            };
        }

        /// <summary>
        /// Supplies the theory's cases: each yielded array is one run of
        /// RecordRoundTripsThroughItsBinaryForm, with one instance of each listed record type.
        /// </summary>
        public static IEnumerable<object[]> Records()
        {
            // Garvevik.Common
            yield return new object[] { new AudioPlaybackParametersAuditEntry(new AudioPlaybackParameters { Port = T.AudioOutPort.Analog, Enable = true, Volume = 80, Mute = true, ParametersPresents = AudioPlaybackParameterPresence.AllPresent }) };
            yield return new object[] { new BrightnessAuditEntry(40) };
            yield return new object[] { new ContrastAuditEntry(60) };
            yield return new object[] { new HueAuditEntry(-12) };
            yield return new object[] { new SaturationAuditEntry(70) };
            yield return new object[] { new DisplayParametersAuditEntry(Display()) };
            // The é is outside ASCII, so this round trip only passes if the string's characters
            // come back unchanged.
            yield return new object[] { new FriendlyNameAuditEntry("Salle 2 \u00e9cran", "Encoder") };
            yield return new object[] { new NetworkNameAuditEntry("enc-2", "enc-1") };
            yield return new object[] { new MediaFileAuditEntry("clip.mp4", FileState.FileRenamed) };
            yield return new object[] { new VideoOutputAuditEntry(T.VideoOutPort.Vga, true) };
            yield return new object[] { new WatchdogAuditEntry(MonitoredProcessState.Hung, "decoderd", new DateTime(2014, 5, 6)) };
            yield return new object[] { new RebootDeviceAuditEntry() };
            // Garvevik.Decoder.Common
            yield return new object[] { new DecodingStateAuditEntry((DecoderState)3) };
            // The negative viewport position (-4) checks that signed values come back intact.
            yield return new object[] { new DecodingParametersAuditEntry(new DecodingParameters { StreamAddress = "udp://239.1.1.200:5000", StreamProtocol = T.StreamingProtocol.UdpMulticast, Latency = 200, MaxLateness = 40, RenderDelay = 10, EnableViewport = true, Viewport = new T.Rect { Position = new T.Pos(-4, 7), Size = new T.Size(640, 480) } }) };
            // NbBitsTotal 123456789012 is above Int32.MaxValue (2147483647), so this field has to
            // keep more than 32 bits through the round trip.
            yield return new object[] { new DecodingStatisticsEntry(new T.DecodingStatistics { CurrentState = T.State.Playing, ElapsedTimeUsec = 1000000, NbBitsTotal = 123456789012, NbPacketsTotal = 9, NbFramesTotal = 8, NbPacketsDropped = 7, NbIncompleteFrames = 6, NbLateFrames = 5 }) };
            yield return new object[] { new PlayingStatisticsEntry(new T.PlayerStatistics { CurrentState = T.State.Paused, CurrentVideoTrackId = 2, CurrentAudioTrackId = 3, ElapsedTimeUsec = 4, VideoTimeUsec = 5, AudioTimeUsec = 6 }) };
            // Garvevik.Encoder.Common
            yield return new object[] { new EncodingStateAuditEntry((EncoderState)2, "rtsp://10.0.0.5/live") };
            yield return new object[] { new EncodingParametersAuditEntry(new EncodingParameters { UseCaptureSize = true, FrameSize = new T.Size(1280, 720), TargetBitrate = 4000, EncodingPreset = T.EncodingPreset.UserDefined, Gop = new T.GroupOfPictures { IFrameInterval = 30, PFrameInterval = 1 }, RateControl = new T.RateControlParam { Enable = true, QPMaxB = 51, SkipFrame = true }, MulticastTtl = 4, MulticastAddress = -1, ParametersPresents = PresentEncodingParameters.AllPresent }) };
            yield return new object[] { new AudioCaptureParametersAuditEntry(new AudioCaptureParameters { Port = T.AudioInPort.Analog, Bitrate = T.AudioBitrate.Bitrate192K, SamplingRate = T.AudioSamplingRate.SamplingRate44100HZ }) };
            yield return new object[] { new VideoCaptureParametersAuditEntry(new VideoCaptureParameters { Port = T.VideoInPort.Hdmi, FpsDivisor = T.CaptureFpsDiv.Div15, ParametersPresents = PresentVideoCaptureParameters.AllPresent }) };
            yield return new object[] { new EncodingStatisticsEntry(new T.EncodingStatistics { CurrentState = T.State.Playing, ElapsedTimeUsec = 11, NbBitsTotal = 12, NbFramesTotal = 13, NbBitsLastSec = 14, NbFramesLastSec = 15 }) };
            yield return new object[] { new InputVideoModeAuditEntry(true, Mode1080p60()) };
            yield return new object[] { new PassThroughModeAuditEntry(true, false) };
        }

        [Theory]
        [MemberData(nameof(Records))]
        public void RecordRoundTripsThroughItsBinaryForm(object record)
        {
            Type type = record.GetType();
            byte[] data = MarshalHelp.FromManaged(record);
            // BinarySize is read as a static property (GetValue with null) and must equal the
            // number of bytes FromManaged produced.
            Assert.Equal((int)type.GetProperty("BinarySize").GetValue(null), data.Length);

            // Only public static methods are searched. If a type lacks one, recreate is null and
            // the Invoke below throws, which fails the case.
            var recreate = type.GetMethod("RecreateObjectFromBinary", BindingFlags.Public | BindingFlags.Static);
            object copy = recreate.Invoke(null, new object[] { data });

            // Checked before equality, so that a method handing back the same object cannot pass
            // the equality checks by identity.
            Assert.NotSame(record, copy);
            Assert.Equal(record, copy);
            // Equal objects must also hash alike; this catches an Equals that was changed without
            // matching GetHashCode.
            Assert.Equal(record.GetHashCode(), copy.GetHashCode());
        }

        [Fact]
        public void WatchdogRecordKeepsItsProcessNameInItsBytes()
        {
            var date = new DateTime(2014, 5, 6);
            byte[] data = MarshalHelp.FromManaged(new WatchdogAuditEntry(MonitoredProcessState.Hung, "decoderd", date));

            // Another record with the same values gives the same bytes: nothing in them points into this process.
            Assert.Equal(data, MarshalHelp.FromManaged(new WatchdogAuditEntry(MonitoredProcessState.Hung, "decoderd", date)));
            // The rebuilt record is read back through its own properties instead of only being
            // compared to the original.
            var copy = (WatchdogAuditEntry)WatchdogAuditEntry.RecreateObjectFromBinary(data);
            Assert.Equal("decoderd", copy.ProcessName);
            // Timestamp is compared with date.Ticks, so the record stores the time as a tick
            // count.
            Assert.Equal(date.Ticks, copy.Timestamp);
        }

        [Fact]
        public void ParameterRecordsCompareByValueDownToNestedFields()
        {
            var entry = new DisplayParametersAuditEntry(Display());
            var same = new DisplayParametersAuditEntry(Display());
            // Uses the record's == operator. Two separately built instances would fail this if ==
            // fell back to reference comparison.
            Assert.True(entry == same);

            var changed = Display();
            // ProcAmp is read, changed and assigned back, so the change reaches the parameters
            // whether ProcAmp is held by value or by reference.
            var procAmp = changed.ProcAmp;
            // Only the sign of Hue changes (-7 becomes 7), so the comparison has to reach into the
            // nested ProcAmp.
            procAmp.Hue = 7;
            changed.ProcAmp = procAmp;
            Assert.True(entry != new DisplayParametersAuditEntry(changed));

            var otherMode = Display();
            var videoParam = otherMode.VideoParam;
            // Interlaced sits two levels down, in VideoParam.Mode. This check uses
            // Assert.NotEqual, so it goes through Equals rather than the != operator.
            videoParam.Mode.Interlaced = false;
            otherMode.VideoParam = videoParam;
            Assert.NotEqual(entry, new DisplayParametersAuditEntry(otherMode));
        }
    }
}
