// Stand-in for one network encoder or decoder (see Program.cs): the parts of its state that are
// the device model's info, settings and statistics. Settings are kept as applied; the streaming
// state (encoding, recording, decoding) follows them, and info and statistics follow that state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvevik.Types;

namespace DeviceStandIn
{
    public partial class FakeDevice
    {
        /// <summary>
        /// When the current encoding or decoding started; null while stopped.
        /// </summary>
        private DateTime? streamingSince;
        private ulong totalBits;
        private ulong totalFrames;

        private bool IsStreaming
        {
            get
            {
                var encoderSettings = settings as EncoderSettingsData;
                if (encoderSettings != null)
                {
                    return encoderSettings.Action == StreamAction.Start;
                }

                StreamAction action;
                var decoderSettings = (DecoderSettingsData)settings;
                return decoderSettings.ActionByStreamId != null &&
                    decoderSettings.ActionByStreamId.TryGetValue(DecodeStreamId.Stream1, out action) && action == StreamAction.Play;
            }
        }

        private static VideoParameters Mode1080p60()
        {
            return new VideoParameters
            {
                Mode = new VideoMode { FrameSize = new Size { Width = 1920, Height = 1080 }, FrameRate = 60, IsInterlaced = false },
                PixelClock = 148500,
                HorizontalFrontPorch = 88,
                HorizontalBackPorch = 148,
                HorizontalSync = 44,
                VerticalFrontPorch = 4,
                VerticalBackPorch = 36,
                VerticalSync = 5,
            };
        }

        private static VideoOutData VideoOut()
        {
            return new VideoOutData
            {
                Enable = true,
                ModeOrigin = DisplayModeOrigin.UseAttachedMonitorPreferredMode,
                VideoParameters = Mode1080p60(),
                Procamps = new ProcampsData { Brightness = 0, Contrast = 100, Saturation = 100, Hue = 0 },
                Scaling = DisplayScaling.Fill,
            };
        }

        private DeviceSettingsData CreateSettings()
        {
            var network = new Dictionary<string, NetworkConfigData>
            {
                ["eth0"] = new NetworkConfigData
                {
                    AdapterName = "eth0",
                    DnsName = Serial.ToLowerInvariant(),
                    MacAddress = "02:00:00:00:00:" + Address.GetAddressBytes()[3].ToString("X2"),
                    UseDhcp = false,
                    Ipv4Address = Address.ToString(),
                    Ipv4BroadcastAddress = "127.255.255.255",
                    Ipv4Gateway = "127.0.0.1",
                    Ipv4NetMask = "255.0.0.0",
                    Ipv4Metric = 1,
                    Ipv6Address = string.Empty,
                    Ipv6NetMask = string.Empty,
                    Ipv6Gateway = string.Empty,
                    NetworkLinkConfiguration = NetworkLinkConfiguration.Automatic,
                },
            };

            if (Type == DeviceType.Decoder)
            {
                return new DecoderSettingsData
                {
                    FriendlyName = "Decoder " + Serial,
                    HdmiAudioOut = true,
                    HdmiDisplay = VideoOut(),
                    AllNetworkData = network,
                    ActionByStreamId = new Dictionary<DecodeStreamId, StreamAction> { [DecodeStreamId.Stream1] = StreamAction.Stop },
                    StreamDataByStreamId = new Dictionary<DecodeStreamId, DecodingStreamData>
                    {
                        [DecodeStreamId.Stream1] = new DecodingStreamData { StreamAddress = "udp://239.1.1.1:5000" },
                    },
                    DecoderVideoOut = VideoOut(),
                    EnableFailsafe = false,
                    FailsafeDelay = 5,
                };
            }

            return new EncoderSettingsData
            {
                FriendlyName = "Encoder " + Serial,
                HdmiAudioOut = false,
                HdmiDisplay = VideoOut(),
                AllNetworkData = network,
                Action = StreamAction.Stop,
                CaptureData = new CaptureData
                {
                    AudioIn = new AudioInData { Port = AudioInPort.Hdmi, SamplingRate = AudioSamplingRate.At48000HZ, Bitrate = AudioBitrate.At192K },
                    HdmiVideoInFpsDivider = CaptureFpsDivider.By1,
                    NoSignalDelay = 5,
                    StopCaptureOnInputSignalLoss = false,
                },
                EncodingData = new EncodingData
                {
                    Preset = EncodingPreset.Balanced,
                    FrameSizeOrigin = FrameSizeOrigin.FromCaptureData,
                    FrameSize = new Size { Width = 1920, Height = 1080 },
                    Gop = new GroupOfPictures { IFrameInterval = 60, PFrameInterval = 1 },
                    RateControl = new RateControl { QPMinI = 10, QPMaxI = 51, QPMinP = 10, QPMaxP = 51, QPMinB = 10, QPMaxB = 51 },
                    TargetBitrate = 8000,
                },
                EncoderVideoOut = new EncoderVideoOutData { EnableVgaOut = false, HdmiSignalPath = HdmiSignalPath.Pt },
                Multicast = new MulticastData { MulticastIPAddress = "239.1.1.1", MulticastTimeToLive = 16 },
                Recording = new RecordingData { Enable = false, Path = string.Empty, BaseName = "recording", MaxFileDuration = 3600 },
                RTSP = new RtspData { Path = "stream", Port = 554 },
                RS232 = new RS232Data { BaudRate = RS232BaudRate.BD9600, DataBits = RS232DataBitCount.Eight, TargetDeviceAddress = string.Empty },
                RS232Settings = new RS232SettingsData
                {
                    Mode = RS232Mode.Conduit,
                    BaudRate = RS232BaudRate.BD9600,
                    DataBits = RS232DataBitCount.Eight,
                    TargetDeviceAddress = string.Empty,
                    TcpPort = 4001,
                },
                DefaultBitmapPath = string.Empty,
            };
        }

        /// <summary>
        /// Takes the applied settings as they are; a change of Action starts or stops streaming.
        /// </summary>
        private void ApplySettings(DeviceSettingsData applied)
        {
            bool wasStreaming = IsStreaming;
            settings = applied;
            if (IsStreaming != wasStreaming)
            {
                streamingSince = IsStreaming ? DateTime.UtcNow : (DateTime?)null;
                totalBits = totalFrames = 0;
                Console.WriteLine("{0} {1}: {2}", Type, Serial, IsStreaming ? "started" : "stopped");
            }

            info = CreateInfo();
            infoMark++;
        }

        private DeviceInfoData CreateInfo()
        {
            var networkStatus = new Dictionary<string, NetworkStatus>
            {
                ["eth0"] = new NetworkStatus { LinkStatus = true, Speed = 1000, Duplex = NetworkDuplex.Full },
            };

            if (Type == DeviceType.Decoder)
            {
                var decoderSettings = settings as DecoderSettingsData;
                FileInfo newest = new DirectoryInfo(FailsafeFolder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
                DecoderState state = IsStreaming ? DecoderState.Decoding :
                    (decoderSettings != null && decoderSettings.EnableFailsafe && newest != null ? DecoderState.Failsafe : DecoderState.Ready);
                var drive = new DriveInfo(FailsafeFolder);
                return new DecoderInfoData
                {
                    SerialNumber = Serial,
                    FirmwareRevision = "1.0.0-standin",
                    NetworkStatusByPort = networkStatus,
                    ForceRebootSupported = true,
                    State = state,
                    FailsafeInfo = new FailsafeInfoData
                    {
                        FileName = newest != null ? newest.Name : string.Empty,
                        FileSize = newest != null ? newest.Length : 0,
                        FreeSpaceSize = drive.AvailableFreeSpace,
                        TotalSize = drive.TotalSize,
                    },
                    InfoByStreamId = new Dictionary<DecodeStreamId, DecodingStreamInfo>
                    {
                        [DecodeStreamId.Stream1] = new DecodingStreamInfo { Information = Mode1080p60().Mode },
                    },
                };
            }

            var encoderSettings = (EncoderSettingsData)settings;
            bool recording = IsStreaming && encoderSettings.Recording != null && encoderSettings.Recording.Enable;
            return new EncoderInfoData
            {
                SerialNumber = Serial,
                FirmwareRevision = "1.0.0-standin",
                NetworkStatusByPort = networkStatus,
                ForceRebootSupported = true,
                State = recording ? EncoderState.Recording : (IsStreaming ? EncoderState.Encoding : EncoderState.Ready),
                StreamAddress = encoderSettings.Multicast != null ? "udp://" + encoderSettings.Multicast.MulticastIPAddress + ":5000" : string.Empty,
                HdmiInVideoPresent = true,
                HdmiInVideoMode = Mode1080p60().Mode,
                AnalogInAudioPresent = false,
                HdmiInAudioPresent = true,
                DelayedRecordingInProgress = recording && encoderSettings.Recording.IsDelayed,
                Result = new Result(ResultValue.Success, ResultSource.Device),
            };
        }

        /// <summary>
        /// One statistics sample: counters grow by a second's worth while streaming; elapsed time in
        /// microseconds, as the UI reads it.
        /// </summary>
        private DeviceStatistics SampleStatistics()
        {
            ulong elapsed = streamingSince.HasValue ? (ulong)((DateTime.UtcNow - streamingSince.Value).Ticks / 10) : 0;
            ulong bitsInLastSecond = 0;
            ulong framesInLastSecond = 0;
            if (IsStreaming)
            {
                var encoderSettings = settings as EncoderSettingsData;
                // Each sample adds the target bitrate and 60 frames to the totals, not measured
                // traffic, and adds one second's worth even when more than a second has passed
                // since the last sample, while a real encoder counts what it actually encoded.
                bitsInLastSecond = (ulong)(encoderSettings != null && encoderSettings.EncodingData != null ? encoderSettings.EncodingData.TargetBitrate : 8000) * 1000;
                framesInLastSecond = 60;
                totalBits += bitsInLastSecond;
                totalFrames += framesInLastSecond;
            }

            if (Type == DeviceType.Decoder)
            {
                return new DecoderStatistics
                {
                    StatisticsByStreamId = new Dictionary<DecodeStreamId, DecodingStreamStatistics>
                    {
                        [DecodeStreamId.Stream1] = new DecodingStreamStatistics
                        {
                            CurrentState = IsStreaming ? DecoderState.Decoding : DecoderState.Ready,
                            ElapsedTime = elapsed,
                            TotalBitCount = totalBits,
                            TotalPacketCount = totalBits / 10528,
                            TotalFrameCount = totalFrames,
                        },
                    },
                };
            }

            return new EncoderStatistics
            {
                StreamStatistics = new EncodingStreamStatistics
                {
                    CurrentState = IsStreaming ? EncoderState.Encoding : EncoderState.Ready,
                    ElapsedTime = elapsed,
                    BitCountInLastSecond = bitsInLastSecond,
                    FrameCountInLastSecond = framesInLastSecond,
                    TotalBitCount = totalBits,
                    TotalFrameCount = totalFrames,
                },
            };
        }

        /// <summary>
        /// The fail-safe folder changed (upload ended, file deleted): the info shows the newest file.
        /// </summary>
        private void FailsafeFilesChanged()
        {
            info = CreateInfo();
            infoMark++;
        }
    }
}
