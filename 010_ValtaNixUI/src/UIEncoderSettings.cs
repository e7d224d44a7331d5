/*
 * Keeps one encoder's core settings object and a set of bindable WPF dependency properties in
 * step, in both directions. SyncControlsInternal copies the core values into the properties while
 * the internalUpdate flag is raised. Each property's static change callback runs only when that
 * flag is down: it writes the new value into the matching core field and raises
 * SignalSettingsChangedEvent. Some values are derived instead of copied, such as the full RTSP
 * address, the GOP diagram grid lengths and the display-port choice, and helper methods shared by
 * both paths recompute them. Serial-port edits go to one of two core structures, chosen by
 * UseLegacyRS232Settings, which sync sets from the newer structure's mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Adds encoder-only settings on top of those handled by UIDeviceSettings; the constructor
    /// passes the core data and output ports to the base, then fills every property here from the
    /// core data. A dependency property's change callback runs only when its effective value
    /// actually changes. Assigning a property the value it already holds therefore writes nothing
    /// to the core data and raises no event.
    /// </summary>
    internal class UIEncoderSettings : UIDeviceSettings
    {
        /// <summary>
        /// Set to true only for the span of SyncControlsInternal. While it is true, every change
        /// callback and both TimeSpan handlers return without touching the core data or raising
        /// SignalSettingsChangedEvent, so loading core values into the properties is not echoed
        /// back as an edit. Because the callbacks are skipped, their side effects are skipped too,
        /// and derived values must be recomputed by explicit calls during sync.
        /// </summary>
        private bool internalUpdate;

        #region Constructors
        /// <summary>
        /// The two duration view models must exist before SyncControlsInternal runs, because sync
        /// assigns their TimeSpan. Their handlers are attached before sync as well; this does not
        /// write anything back, since both handlers check internalUpdate, which sync holds at true.
        /// </summary>
        public UIEncoderSettings(UIEncoder uiEncoder, EncoderSettingsData settings, List<DisplayOutputPort> outputPorts) :
            base(uiEncoder, settings, outputPorts)
        {
            // The core stores durations as whole seconds, and the view model works in TimeSpan, so
            // a stored 600 becomes 00:10:00.
            RecordingMaxFileDuration = new TimeSpanViewModel(TimeSpan.FromSeconds(settings.Recording.MaxFileDuration));
            RecordingMaxFileDuration.MinimumValue = new TimeSpan(0, 0, 10); // Min value for the recorder maximum duration should be 10 seconds.
            RecordingMaxFileDuration.TimeSpanChanged += RecordingMaxFileDuration_TimeSpanChanged;

            // Same construction as the maximum file duration, fed from the core's
            // delayed-recording duration in seconds.
            RecordingDelayedDuration = new TimeSpanViewModel(TimeSpan.FromSeconds(settings.Recording.DelayedDuration));
            RecordingDelayedDuration.MinimumValue = new TimeSpan(0, 0, 10); // Min value for the delayed recording duration should be 10 seconds.
            RecordingDelayedDuration.TimeSpanChanged += RecordingDelayedDuration_TimeSpanChanged;

            // Loads every property from the core data without writing back; the same routine runs
            // again whenever SyncControls is called.
            SyncControlsInternal();
        }
        #endregion

        #region Available settings
        /// <summary>
        /// Each of these getters builds a new array on every access, so a caller can change or
        /// reorder the result without affecting later calls. The dependency properties do not
        /// restrict themselves to these lists: any enum value assigned to them is still written to
        /// the core data.
        /// </summary>
        public static AudioInPort[] SupportedAudioInPorts
        { get { return new AudioInPort[] { AudioInPort.Hdmi, AudioInPort.Analog, AudioInPort.None }; } }

        public static AudioSamplingRate[] SupportedAudioSamplingRates
        { get { return new AudioSamplingRate[] { AudioSamplingRate.At48000HZ, AudioSamplingRate.At44100HZ, AudioSamplingRate.At32000HZ }; } }

        public static AudioBitrate[] SupportedAudioEncodingBitRates
        { get { return new AudioBitrate[] { AudioBitrate.At192K, AudioBitrate.At96K, AudioBitrate.At128K, AudioBitrate.At256K }; } }
        #endregion

        #region DerivedClass properties
        /// <summary>
        /// Hides the base member with a typed view; the as cast yields null rather than throwing if
        /// the base device has another type. UpdateFullStreamAddress reads IPAddress through this
        /// property.
        /// </summary>
        new public UIEncoder Encoder { get { return UIDevice as UIEncoder; } }
        /// <summary>
        /// Typed view over the base CoreDeviceSettings that every callback here writes through. The
        /// setter replaces the base object but does not reload the properties, so call SyncControls
        /// afterwards if they should show the new object's values.
        /// </summary>
        new public EncoderSettingsData CoreEncoderSettings
        {
            get { return CoreDeviceSettings as EncoderSettingsData; }
            set { CoreDeviceSettings = value; }
        }
        #endregion

        #region Custom dependency properties
        /// <summary>
        /// Default None is only the starting value, because the constructor's sync overwrites it
        /// from CaptureData.AudioIn.Port; the same is true of every registered default in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty CaptureAudioInPortProperty =
          DependencyProperty.Register("CaptureAudioInPort",
          typeof(AudioInPort), typeof(UIEncoderSettings),
          new PropertyMetadata(AudioInPort.None, OnCaptureAudioInPortChanged));
        /// <summary>
        /// Get OR Set Capture video input audio port(Hdmi or analog) Available settings are located in UIEncoderSettings.SupportedAudioInPorts
        /// </summary>
        public AudioInPort CaptureAudioInPort
        {
            get { return (AudioInPort)GetValue(CaptureAudioInPortProperty); }
            set { SetValue(CaptureAudioInPortProperty, value); }
        }

        /// <summary>
        /// Default At96K until sync runs; an edit is written to CaptureData.AudioIn.Bitrate exactly
        /// as chosen, with no check against SupportedAudioEncodingBitRates.
        /// </summary>
        public static readonly DependencyProperty CaptureAudioBitrateProperty =
          DependencyProperty.Register("CaptureAudioBitrate",
          typeof(AudioBitrate), typeof(UIEncoderSettings),
          new PropertyMetadata(AudioBitrate.At96K, OnCaptureAudioBitrateChanged));
        /// <summary>
        /// Get OR Set Capture video input audio bitrate Available settings are located in UIEncoderSettings.SupportedAudioEncodingBitRates
        /// </summary>
        public AudioBitrate CaptureAudioBitrate
        {
            get { return (AudioBitrate)GetValue(CaptureAudioBitrateProperty); }
            set { SetValue(CaptureAudioBitrateProperty, value); }
        }


        /// <summary>
        /// Default At44100HZ until sync runs; an edit goes straight to
        /// CaptureData.AudioIn.SamplingRate.
        /// </summary>
        public static readonly DependencyProperty CaptureAudioSamplingRateProperty =
            DependencyProperty.Register("CaptureAudioSamplingRate",
            typeof(AudioSamplingRate), typeof(UIEncoderSettings),
            new PropertyMetadata(AudioSamplingRate.At44100HZ, OnCaptureAudioSamplingRateChanged));
        /// <summary>
        /// Get OR Set Capture video input audio sampling rate Available settings are located in UIEncoderSettings.SupportedAudioSamplingRates
        /// </summary>
        public AudioSamplingRate CaptureAudioSamplingRate
        {
            get { return (AudioSamplingRate)GetValue(CaptureAudioSamplingRateProperty); }
            set { SetValue(CaptureAudioSamplingRateProperty, value); }
        }


        /// <summary>
        /// Default By1; the chosen divider is stored unchanged in
        /// CaptureData.HdmiVideoInFpsDivider, and no frame-rate arithmetic happens in this class.
        /// </summary>
        public static readonly DependencyProperty CaptureHdmiVideoInFpsDividerProperty =
            DependencyProperty.Register("CaptureHdmiVideoInFpsDivider",
            typeof(CaptureFpsDivider), typeof(UIEncoderSettings),
            new PropertyMetadata(CaptureFpsDivider.By1, OnCaptureHdmiVideoInFpsDividerChanged));
        /// <summary>
        /// Get OR Set Capture video input frames per second divider. Determines how many frames should be captured from the video input.
        /// </summary>
        public CaptureFpsDivider CaptureHdmiVideoInFpsDivider
        {
            get { return (CaptureFpsDivider)GetValue(CaptureHdmiVideoInFpsDividerProperty); }
            set { SetValue(CaptureHdmiVideoInFpsDividerProperty, value); }
        }


        /// <summary>
        /// Stored in CaptureData.StopCaptureOnInputSignalLoss. It is independent of the delay
        /// property below: setting a delay does not switch this on, and switching it off does not
        /// clear the delay.
        /// </summary>
        public static readonly DependencyProperty CaptureStopOnSignalLossProperty =
            DependencyProperty.Register("CaptureStopOnSignalLoss",
            typeof(bool), typeof(UIEncoderSettings),
            new PropertyMetadata(false, OnCaptureStopOnSignalLossChanged));
        /// <summary>
        /// Get OR Set property determining whether to automatically stop capturing and encoding of video signal the moment the video signal is lost.
        /// </summary>
        public bool CaptureStopOnSignalLoss
        {
            get { return (bool)GetValue(CaptureStopOnSignalLossProperty); }
            set { SetValue(CaptureStopOnSignalLossProperty, value); }
        }


        /// <summary>
        /// Plain int with no range check, copied to CaptureData.NoSignalDelay. No unit conversion
        /// happens here, so the value means whatever the core field means.
        /// </summary>
        public static readonly DependencyProperty CaptureStopOnSignalLossDelayProperty =
            DependencyProperty.Register("CaptureStopOnSignalLossDelay",
            typeof(int), typeof(UIEncoderSettings),
            new PropertyMetadata(0, OnCaptureStopOnSignalLossDelayChanged));
        /// <summary>
        /// Get OR Set property determining the delay before stopping the capturing and encode of video in case the input signal is lost (see previous property).
        /// </summary>
        public int CaptureStopOnSignalLossDelay
        {
            get { return (int)GetValue(CaptureStopOnSignalLossDelayProperty); }
            set { SetValue(CaptureStopOnSignalLossDelayProperty, value); }
        }


        /// <summary>
        /// This boolean and VideoOutUseCustomSettings both map onto the single core value
        /// EncoderVideoOut.HdmiSignalPath, so in the core they are complements: setting
        /// pass-through true or custom false both store Pt. The callbacks do not update the other
        /// property, so until the next sync both can show true or both false.
        /// </summary>
        public static readonly DependencyProperty VideoOutUsePassThroughProperty =
            DependencyProperty.Register("VideoOutUsePassThrough",
            typeof(bool), typeof(UIEncoderSettings),
            new PropertyMetadata(true, OnVideoOutUsePassThroughChanged));
        /// <summary>
        /// Get OR Set property determining if the Encoder should use the incoming video's signal parameters instead of its own custom custom video output parameters.
        /// </summary>
        public bool VideoOutUsePassThrough
        {
            get { return (bool)GetValue(VideoOutUsePassThroughProperty); }
            set { SetValue(VideoOutUsePassThroughProperty, value); }
        }


        /// <summary>
        /// Opposite mapping of VideoOutUsePassThrough onto the same core value: true stores Eo,
        /// false stores Pt. The last of the two edits decides the core value.
        /// </summary>
        public static readonly DependencyProperty VideoOutUseCustomSettingsProperty =
            DependencyProperty.Register("VideoOutUseCustomSettings",
            typeof(bool), typeof(UIEncoderSettings),
            new PropertyMetadata(false, OnVideoOutUseCustomSettingsChanged));
        /// <summary>
        /// Get OR Set property determining if the Encoder should use video output parameters contained in the CaptureData data structure instead of the incoming video's signal parameters. The previous property is also using Captured data structure, so there should be only one of the video output properties activated at the time.
        /// </summary>
        public bool VideoOutUseCustomSettings
        {
            get { return (bool)GetValue(VideoOutUseCustomSettingsProperty); }
            set { SetValue(VideoOutUseCustomSettingsProperty, value); }
        }


        /// <summary>
        /// The string goes to Multicast.MulticastIPAddress as entered; this class does not check
        /// its format.
        /// </summary>
        public static readonly DependencyProperty MulticastIpAddressProperty =
            DependencyProperty.Register("MulticastIpAddress",
            typeof(string), typeof(UIEncoderSettings),
            new PropertyMetadata("224.2.0.1", OnMulticastIpAddressChanged));
        /// <summary>
        /// Get OR Set property storing the multicast IP address. This IP address is treated as a starting address for the local multicast stream offering. 
        /// </summary>
        public string MulticastIpAddress
        {
            get { return (string)GetValue(MulticastIpAddressProperty); }
            set { SetValue(MulticastIpAddressProperty, value); }
        }


        /// <summary>
        /// Default 1; copied to Multicast.MulticastTimeToLive without a range check.
        /// </summary>
        public static readonly DependencyProperty MulticastTimeToLiveProperty =
            DependencyProperty.Register("MulticastTimeToLive",
            typeof(int), typeof(UIEncoderSettings),
            new PropertyMetadata(1, OnMulticastTimeToLiveChanged));
        /// <summary>
        /// Get OR Set property storing the TTL for the local multicast stream
        /// </summary>
        public int MulticastTimeToLive
        {
            get { return (int)GetValue(MulticastTimeToLiveProperty); }
            set { SetValue(MulticastTimeToLiveProperty, value); }
        }


        /// <summary>
        /// True maps to FrameSizeOrigin.Fixed and false to FromCaptureData. Width and height are
        /// written independently of this flag, so they are kept in the core even while the origin
        /// is FromCaptureData.
        /// </summary>
        public static readonly DependencyProperty EncodingForceFrameSizeProperty =
            DependencyProperty.Register("EncodingForceFrameSize",
            typeof(bool), typeof(UIEncoderSettings),
            new PropertyMetadata(false, OnEncodingForceFrameSizeChanged));
        /// <summary>
        /// Get OR Set property determining whether the Encoder should use the EncodingFrameSize property (instead of the capture settings) to determine the size of the encoded video frames.
        /// </summary>
        public bool EncodingForceFrameSize
        {
            get { return (bool)GetValue(EncodingForceFrameSizeProperty); }
            set { SetValue(EncodingForceFrameSizeProperty, value); }
        }


        /// <summary>
        /// Default 0; written to EncodingData.FrameSize.Width whether or not EncodingForceFrameSize
        /// is on.
        /// </summary>
        public static readonly DependencyProperty EncodingFrameSizeWidthProperty =
            DependencyProperty.Register("EncodingFrameSizeWidth",
            typeof(int), typeof(UIEncoderSettings),
            new PropertyMetadata(0, OnEncodingFrameSizeWidthChanged));
        /// <summary>
        /// Get OR Set property determining the frame width of encoded video stream
        /// </summary>
        public int EncodingFrameSizeWidth
        {
            get { return (int)GetValue(EncodingFrameSizeWidthProperty); }
            set { SetValue(EncodingFrameSizeWidthProperty, value); }
        }


        /// <summary>
        /// Default 0; written to EncodingData.FrameSize.Height independently of the width and of
        /// the force flag, so the two dimensions are never validated as a pair here.
        /// </summary>
        public static readonly DependencyProperty EncodingFrameSizeHeightProperty =
            DependencyProperty.Register("EncodingFrameSizeHeight",
            typeof(int), typeof(UIEncoderSettings),
            new PropertyMetadata(0, OnEncodingFrameSizeHeightChanged));
        /// <summary>
        /// Get OR Set property determining the frame height of encoded video stream
        /// </summary>
        public int EncodingFrameSizeHeight
        {
            get { return (int)GetValue(EncodingFrameSizeHeightProperty); }
            set { SetValue(EncodingFrameSizeHeightProperty, value); }
        }


        /// <summary>
        /// Held as a double in Mbit/s but stored in the core as an integer 1000 times larger;
        /// OnEncodingTargetBitRateChanged converts in one direction and sync in the other.
        /// </summary>
        public static readonly DependencyProperty EncodingTargetBitRateProperty =
            DependencyProperty.Register("EncodingTargetBitRate",
            typeof(double), typeof(UIEncoderSettings),
            new PropertyMetadata(0.1, OnEncodingTargetBitRateChanged));
        /// <summary>
        /// Get OR Set property determining the starting target bit-rate for encoded stream. The unit is Mbits/second. After signal settings are confirmed, the actual bit-rate might be a little bit lower and THIS VALUE IS NOT MODIFIED TO REFLECT THAT CHANGE.
        /// </summary>
        public double EncodingTargetBitRate
        {
            get { return (double)GetValue(EncodingTargetBitRateProperty); }
            set { SetValue(EncodingTargetBitRateProperty, value); }
        }

        /// <summary>
        /// Default Balanced; the preset enum is passed to EncodingData.Preset as it is.
        /// </summary>
        public static readonly DependencyProperty EncodingStrategyProperty =
            DependencyProperty.Register("EncodingStrategy",
                typeof(EncodingPreset), typeof(UIEncoderSettings),
                new PropertyMetadata(EncodingPreset.Balanced, OnEncodingStrategyChanged));
        /// <summary>
        /// Get OR Set property determining the encoding preset.
        /// </summary>
        public EncodingPreset EncodingStrategy
        {
            get { return (EncodingPreset)GetValue(EncodingStrategyProperty); }
            set { SetValue(EncodingStrategyProperty, value); }
        }

        /// <summary>
        /// A change here also resizes the GOP diagram: UpdateSubGopGridLengths recomputes the
        /// second B and P segments and the maximum P interval from the new value.
        /// </summary>
        public static readonly DependencyProperty EncodingGopIFrameIntervalProperty =
            DependencyProperty.Register("EncodingGopIFrameInterval",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(1, OnEncodingGopIFrameIntervalChanged));
        /// <summary>
        /// Get OR Set property determining the I frame interval, i.e. determining the number of encoded video frames between two key frames. First value should always be 1, in which case all frames will be encoded as key frames. Large values are associated with large frame loss in case if a key frame is lost, as all other frames following that frame are being encoded relatively to the last key frame. Small values are associated with high bit-rates, as key frames contain more data. Highest recommended value is between 50-300, depending on the frame-rate.
        /// </summary>
        public int EncodingGopIFrameInterval
        {
            get { return (int)GetValue(EncodingGopIFrameIntervalProperty); }
            set { SetValue(EncodingGopIFrameIntervalProperty, value); }
        }


        public static readonly DependencyProperty EncodingGopPFrameIntervalProperty =
            DependencyProperty.Register("EncodingGopPFrameInterval",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(1, OnEncodingGopPFrameIntervalChanged));
        /// <summary>
        /// Get OR Set property determining the P frame interval, i.e. determining the number of encoded video frames between two requested video frames. This does not affect bit-rate as sharing the stream with multiple users is being done by reusing the same image, but it does affect the frame rate in manner that in case of P frame interval of 2 the maximum possible frame rate will be equal to a half of a original frame rate (original frame rate / 2). 
        /// </summary>
        public int EncodingGopPFrameInterval
        {
            get { return (int)GetValue(EncodingGopPFrameIntervalProperty); }
            set { SetValue(EncodingGopPFrameIntervalProperty, value); }
        }


        /// <summary>
        /// Each of the six QP properties copies its int straight into the matching RateControl
        /// field. The 0 to 50 range named in the summaries is not enforced in this class, and
        /// minimum is never compared with maximum.
        /// </summary>
        public static readonly DependencyProperty EncodingRateCtlQpMinIProperty =
            DependencyProperty.Register("EncodingRateCtlQpMinI",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(0, OnEncodingRateCtlQpMinIChanged));
        /// <summary>
        /// Get OR Set property determining the I frame minimum quality/B-frame increase over CBR/Max QP value. The valid range of values is between 0 and 50 in increments of 1.
        /// </summary>
        public int EncodingRateCtlQpMinI
        {
            get { return (int)GetValue(EncodingRateCtlQpMinIProperty); }
            set { SetValue(EncodingRateCtlQpMinIProperty, value); }
        }


        /// <summary>
        /// Same write path as QpMinI, into RateControl.QPMaxI; a maximum below the minimum is
        /// accepted here.
        /// </summary>
        public static readonly DependencyProperty EncodingRateCtlQpMaxIProperty =
            DependencyProperty.Register("EncodingRateCtlQpMaxI",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(0, OnEncodingRateCtlQpMaxIChanged));
        /// <summary>
        /// Get OR Set property determining the I frame maximum quality/B-frame increase over CBR/Max QP value. The valid range of values is between 0 and 50 in increments of 1.
        /// </summary>
        public int EncodingRateCtlQpMaxI
        {
            get { return (int)GetValue(EncodingRateCtlQpMaxIProperty); }
            set { SetValue(EncodingRateCtlQpMaxIProperty, value); }
        }


        /// <summary>
        /// Written to RateControl.QPMinP unchanged.
        /// </summary>
        public static readonly DependencyProperty EncodingRateCtlQpMinPProperty =
            DependencyProperty.Register("EncodingRateCtlQpMinP",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(0, OnEncodingRateCtlQpMinPChanged));
        /// <summary>
        /// Get OR Set property determining the P frame minimum quality/B-frame increase over CBR/Max QP value. The valid range of values is between 0 and 50 in increments of 1.
        /// </summary>
        public int EncodingRateCtlQpMinP
        {
            get { return (int)GetValue(EncodingRateCtlQpMinPProperty); }
            set { SetValue(EncodingRateCtlQpMinPProperty, value); }
        }


        /// <summary>
        /// Written to RateControl.QPMaxP unchanged.
        /// </summary>
        public static readonly DependencyProperty EncodingRateCtlQpMaxPProperty =
            DependencyProperty.Register("EncodingRateCtlQpMaxP",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(0, OnEncodingRateCtlQpMaxPChanged));
        /// <summary>
        /// Get OR Set property determining the P frame maximum quality/B-frame increase over CBR/Max QP value. The valid range of values is between 0 and 50 in increments of 1.
        /// </summary>
        public int EncodingRateCtlQpMaxP
        {
            get { return (int)GetValue(EncodingRateCtlQpMaxPProperty); }
            set { SetValue(EncodingRateCtlQpMaxPProperty, value); }
        }


        /// <summary>
        /// Written to RateControl.QPMinB unchanged.
        /// </summary>
        public static readonly DependencyProperty EncodingRateCtlQpMinBProperty =
            DependencyProperty.Register("EncodingRateCtlQpMinB",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(0, OnEncodingRateCtlQpMinBChanged));
        /// <summary>
        /// Get OR Set property determining the B frame minimum quality/B-frame increase over CBR/Max QP value. The valid range of values is between 0 and 50 in increments of 1.
        /// </summary>
        public int EncodingRateCtlQpMinB
        {
            get { return (int)GetValue(EncodingRateCtlQpMinBProperty); }
            set { SetValue(EncodingRateCtlQpMinBProperty, value); }
        }


        /// <summary>
        /// Written to RateControl.QPMaxB unchanged.
        /// </summary>
        public static readonly DependencyProperty EncodingRateCtlQpMaxBProperty =
            DependencyProperty.Register("EncodingRateCtlQpMaxB",
                typeof(int), typeof(UIEncoderSettings),
                new PropertyMetadata(0, OnEncodingRateCtlQpMaxBChanged));
        /// <summary>
        /// Get OR Set property determining the B frame maximum quality/B-frame increase over CBR/Max QP value. The valid range of values is between 0 and 50 in increments of 1.
        /// </summary>
        public int EncodingRateCtlQpMaxB
        {
            get { return (int)GetValue(EncodingRateCtlQpMaxBProperty); }
            set { SetValue(EncodingRateCtlQpMaxBProperty, value); }
        }

        /// <summary>
        /// Not stored directly in the core. ConstantBitRate is represented there by
        /// RateControl.AllowFrameSkipping being true, and sync reads the type back from that flag,
        /// so any value other than ConstantBitRate returns as VariableBitRate.
        /// </summary>
        public static readonly DependencyProperty EncodingBitRateTypeProperty =
          DependencyProperty.Register("EncodingBitRateType", typeof(BitRateEncodingType), typeof(UIEncoderSettings),
            new PropertyMetadata(BitRateEncodingType.VariableBitRate, OnEncodingBitRateTypeChanged));
        /// <summary>
        /// Get OR Set property determining the bit-rate type.
        /// </summary>
        public BitRateEncodingType EncodingBitRateType
        {
            get { return (BitRateEncodingType)GetValue(EncodingBitRateTypeProperty); }
            set { SetValue(EncodingBitRateTypeProperty, value); }
        }


        /// <summary>
        /// Reaches the core only while EncodingBitRateType is ConstantBitRate. In variable mode the
        /// choice is kept in this property and applied when the type is next switched to constant.
        /// </summary>
        public static readonly DependencyProperty EncodingAllowFillBitsProperty =
            DependencyProperty.Register("EncodingAllowFillBits", typeof(bool), typeof(UIEncoderSettings),
              new PropertyMetadata(false, OnEncodingAllowFillBitsChanged));
        /// <summary>
        /// Get OR Set property determining whether to allow null data to be added to the encoder bit-stream in order to achieve the target bit-rate.
        /// </summary>
        public bool EncodingAllowFillBits
        {
            get { return (bool)GetValue(EncodingAllowFillBitsProperty); }
            set { SetValue(EncodingAllowFillBitsProperty, value); }
        }

        
        //// Encoder UI settings
        public static readonly DependencyProperty EncodingBFrameGridLengthProperty =
            DependencyProperty.Register("EncodingBFrameGridLength", typeof(GridLength), typeof(UIEncoderSettings));
        public GridLength EncodingBFrameGridLength
        {
            get { return (GridLength)GetValue(EncodingBFrameGridLengthProperty); }
            set { SetValue(EncodingBFrameGridLengthProperty, value); }
        }
        
        public static readonly DependencyProperty EncodingSecondBFrameGridLengthProperty =
            DependencyProperty.Register("EncodingSecondBFrameGridLength", typeof(GridLength), typeof(UIEncoderSettings));
        public GridLength EncodingSecondBFrameGridLength
        {
            get { return (GridLength)GetValue(EncodingSecondBFrameGridLengthProperty); }
            set { SetValue(EncodingSecondBFrameGridLengthProperty, value); }
        }

        public static readonly DependencyProperty EncodingSecondPFrameGridLengthProperty =
            DependencyProperty.Register("EncodingSecondPFrameGridLength", typeof(GridLength), typeof(UIEncoderSettings));
        public GridLength EncodingSecondPFrameGridLength
        {
            get { return (GridLength)GetValue(EncodingSecondPFrameGridLengthProperty); }
            set { SetValue(EncodingSecondPFrameGridLengthProperty, value); }
        }

        public static readonly DependencyProperty EncodingMaximumPIntervalValueProperty =
            DependencyProperty.Register("EncodingMaximumPIntervalValue", typeof(int), typeof(UIEncoderSettings));
        public int EncodingMaximumPIntervalValue
        {
            get { return (int)GetValue(EncodingMaximumPIntervalValueProperty); }
            set { SetValue(EncodingMaximumPIntervalValueProperty, value); }
        }

        public static readonly DependencyProperty EncodingMinimumIFrameIntervalValueProperty =
            DependencyProperty.Register("EncodingMinimumIFrameIntervalValue", typeof(int), typeof(UIEncoderSettings));
        public int EncodingMinimumIFrameIntervalValue
        {
            get { return (int)GetValue(EncodingMinimumIFrameIntervalValueProperty); }
            set { SetValue(EncodingMinimumIFrameIntervalValueProperty, value); }
        }


        /// <summary>
        /// This one enum stands for two core flags, HdmiDisplay.Enable and
        /// EncoderVideoOut.EnableVgaOut. The callback maps it onto both flags, and the end of sync
        /// maps the flags back to one of four values.
        /// </summary>
        public static readonly DependencyProperty DisplayOutputPortInUseProperty =
            DependencyProperty.Register("DisplayOutputPortInUse", typeof(DisplayOutputPort), typeof(UIEncoderSettings),
                new PropertyMetadata(DisplayOutputPort.None, OnDisplayOutputPortInUseChanged));
        /// <summary>
        /// Get OR Set property determining output port(s) to use (either HDMI, VGA, or both)
        /// </summary>
        public DisplayOutputPort DisplayOutputPortInUse
        {
            get { return (DisplayOutputPort)GetValue(DisplayOutputPortInUseProperty); }
            set { SetValue(DisplayOutputPortInUseProperty, value); }
        }


        /// <summary>
        /// Copied to Recording.Enable; the other recording properties are written whether or not
        /// this is on.
        /// </summary>
        public static readonly DependencyProperty RecordingEnableProperty =
            DependencyProperty.Register("RecordingEnable",
            typeof(bool), typeof(UIEncoderSettings),
            new PropertyMetadata(false, OnRecordingEnableChanged));
        /// <summary>
        /// Get OR Set property enabling or disabling recording for this encoder.
        /// </summary>
        public bool RecordingEnable
        {
            get { return (bool)GetValue(RecordingEnableProperty); }
            set { SetValue(RecordingEnableProperty, value); }
        }


        /// <summary>
        /// Copied to Recording.BaseName; an empty string is passed through unchanged.
        /// </summary>
        public static readonly DependencyProperty RecordingFilePrefixProperty =
            DependencyProperty.Register("RecordingFilePrefix",
            typeof(string), typeof(UIEncoderSettings),
            new PropertyMetadata(string.Empty, OnRecordingFilePrefixChanged));
        /// <summary>
        /// Get OR Set property storing the filename prefix for the recording files.
        /// </summary>
        public string RecordingFilePrefix
        {
            get { return (string)GetValue(RecordingFilePrefixProperty); }
            set { SetValue(RecordingFilePrefixProperty, value); }
        }


        /// <summary>
        /// Not a dependency property. The view model raises TimeSpanChanged, which
        /// RecordingMaxFileDuration_TimeSpanChanged turns into whole seconds in the core. The
        /// constructor sets its ten-second minimum.
        /// </summary>
        public TimeSpanViewModel RecordingMaxFileDuration { get; private set; }

        /// <summary>
        /// Stored in Recording.Path as entered; this class does not check that the path exists or
        /// is reachable.
        /// </summary>
        public static readonly DependencyProperty RecordingNetworkPathProperty =
            DependencyProperty.Register("RecordingNetworkPath",
            typeof(string), typeof(UIEncoderSettings),
            new PropertyMetadata(string.Empty, OnRecordingNetworkPathChanged));
        /// <summary>
        /// Get OR Set property determining where are the recording files stored.
        /// </summary>
        public string RecordingNetworkPath
        {
            get { return (string)GetValue(RecordingNetworkPathProperty); }
            set { SetValue(RecordingNetworkPathProperty, value); }
        }

        /// <summary>
        /// Copied to Recording.IsDelayed; the start time and delayed duration stay in the core
        /// whatever this flag is.
        /// </summary>
        public static readonly DependencyProperty RecordingIsDelayedProperty =
            DependencyProperty.Register("RecordingIsDelayed",
            typeof(bool), typeof(UIEncoderSettings),
            new PropertyMetadata(false, OnRecordingIsDelayedChanged));
        /// <summary>
        /// Get OR Set property determining whether the recording should be delayed.
        /// </summary>
        public bool RecordingIsDelayed
        {
            get { return (bool)GetValue(RecordingIsDelayedProperty); }
            set { SetValue(RecordingIsDelayedProperty, value); }
        }

        /// <summary>
        /// DateTime.Now in this metadata is evaluated once, when the static field is initialized,
        /// so the registered default is the time of that initialization and not of each instance.
        /// Sync replaces it in every case.
        /// </summary>
        public static readonly DependencyProperty RecordingDelayedStartTimeProperty =
            DependencyProperty.Register("RecordingDelayedStartTime",
            typeof(DateTime), typeof(UIEncoderSettings),
            new PropertyMetadata(DateTime.Now, OnRecordingDelayedStartTimeChanged));
        /// <summary>
        /// Get OR Set property determining when should the recording start.
        /// </summary>
        public DateTime RecordingDelayedStartTime
        {
            get { return (DateTime)GetValue(RecordingDelayedStartTimeProperty); }
            set { SetValue(RecordingDelayedStartTimeProperty, value); }
        }

        /// <summary>
        /// Works like RecordingMaxFileDuration, writing whole seconds to Recording.DelayedDuration
        /// through its own handler.
        /// </summary>
        public TimeSpanViewModel RecordingDelayedDuration { get; private set; }


        /// <summary>
        /// Stored in RTSP.Path. A change rebuilds FullRtspStreamAddress before the settings event
        /// is raised.
        /// </summary>
        public static readonly DependencyProperty RtspStreamAddressPathProperty =
          DependencyProperty.Register("RtspStreamAddressPath",
          typeof(string), typeof(UIEncoderSettings),
          new PropertyMetadata(string.Empty, OnRtspStreamAddressPathChanged));
        /// <summary>
        /// Get OR Set property determining RTSP stream path (can be used for changing the natural stream address, i.e. instead of "Cn1" "MonitorStream" address can be assigned.
        /// </summary>
        public string RtspStreamAddressPath
        {
            get { return (string)GetValue(RtspStreamAddressPathProperty); }
            set { SetValue(RtspStreamAddressPathProperty, value); }
        }


        /// <summary>
        /// Default 554, the standard RTSP port. Like the path, a change rebuilds
        /// FullRtspStreamAddress before the event.
        /// </summary>
        public static readonly DependencyProperty RtspStreamAddressPortProperty =
          DependencyProperty.Register("RtspStreamAddressPort",
          typeof(int), typeof(UIEncoderSettings),
          new PropertyMetadata(554, OnRtspStreamAddressPortChanged));
        /// <summary>
        /// Get OR Set property determining RTSP stream port number (by default is 554).
        /// </summary>
        public int RtspStreamAddressPort
        {
            get { return (int)GetValue(RtspStreamAddressPortProperty); }
            set { SetValue(RtspStreamAddressPortProperty, value); }
        }


        /// <summary>
        /// Derived only. UpdateFullStreamAddress sets it; it has no change callback, and nothing
        /// writes it back to the core.
        /// </summary>
        public static readonly DependencyProperty FullRtspStreamAddressProperty =
          DependencyProperty.Register("FullRtspStreamAddress", typeof(string), typeof(UIEncoderSettings));
        /// <summary>
        /// Get property determining address used for a decoder to connect to the encoder and receive a stream from the encoder (e.g. rtsp://192.168.1.118:554/Cn1)
        /// </summary>
        public string FullRtspStreamAddress
        {
            get { return (string)GetValue(FullRtspStreamAddressProperty); }
            set { SetValue(FullRtspStreamAddressProperty, value); }
        }

        /// <summary>
        /// Default Play; written to the core Action field unchanged.
        /// </summary>
        public static readonly DependencyProperty ActionProperty =
          DependencyProperty.Register("Action",
          typeof(StreamAction), typeof(UIEncoderSettings),
          new PropertyMetadata(StreamAction.Play, OnActionChanged));
        /// <summary>
        /// Get OR Set the current stream action for a device
        /// </summary>
        public StreamAction Action
        {
            get { return (StreamAction)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        /// <summary>
        /// Replaced as a whole during sync, never edited in place: two entries when legacy settings
        /// are in use and three otherwise.
        /// </summary>
        public static readonly DependencyProperty Rs232AvailableModesModesProperty =
            DependencyProperty.Register("Rs232AvailableModes", typeof(List<RS232EnableMode>), typeof(UIEncoderSettings));
        public List<RS232EnableMode> Rs232AvailableModes
        {
            get { return (List<RS232EnableMode>)GetValue(Rs232AvailableModesModesProperty); }
            set { SetValue(Rs232AvailableModesModesProperty, value); }
        }

        /// <summary>
        /// Registered with a callback but no explicit default, so it holds the enum's default value
        /// until sync assigns it.
        /// </summary>
        public static readonly DependencyProperty Rs232ModeInUseProperty =
            DependencyProperty.Register("Rs232ModeInUse",
                typeof(RS232EnableMode), typeof(UIEncoderSettings),
                new PropertyMetadata(OnRs232ModeInUseChanged));
        public RS232EnableMode Rs232ModeInUse
        {
            get { return (RS232EnableMode)GetValue(Rs232ModeInUseProperty); }
            set { SetValue(Rs232ModeInUseProperty, value); }
        }

        /// <summary>
        /// Reference to an entry of the model's RS232 target collection.
        /// SyncMatchingRS232DecoderTarget picks it by address, and choosing another target writes
        /// that target's address back.
        /// </summary>
        public static readonly DependencyProperty Rs232TargetDecoderProperty =
           DependencyProperty.Register("Rs232TargetDecoder",
               typeof(UIRS232DecoderTarget), typeof(UIEncoderSettings),
               new PropertyMetadata(OnRs232TargetDecoderChanged));
        public UIRS232DecoderTarget Rs232TargetDecoder
        {
            get { return (UIRS232DecoderTarget)GetValue(Rs232TargetDecoderProperty); }
            set { SetValue(Rs232TargetDecoderProperty, value); }
        }

        /// <summary>
        /// Text mirror of the target address held in the active core structure. It has no callback,
        /// so setting it directly does not change the core.
        /// </summary>
        public static readonly DependencyProperty Rs232TargetAddressProperty =
           DependencyProperty.Register("Rs232TargetAddress",
               typeof(string), typeof(UIEncoderSettings));
        public string Rs232TargetAddress
        {
            get { return (string)GetValue(Rs232TargetAddressProperty); }
            set { SetValue(Rs232TargetAddressProperty, value); }
        }

        /// <summary>
        /// Default BD9600. This property and the serial parameters that follow write to the legacy
        /// RS232 structure or to the newer RS232Settings structure, depending on
        /// UseLegacyRS232Settings at the moment of the change.
        /// </summary>
        public static readonly DependencyProperty Rs232BaudRateProperty =
            DependencyProperty.Register("Rs232BaudRate", typeof(RS232BaudRate), typeof(UIEncoderSettings),
                new PropertyMetadata(RS232BaudRate.BD9600, OnRs232BaudRateChanged));
        public RS232BaudRate Rs232BaudRate
        {
            get { return (RS232BaudRate)GetValue(Rs232BaudRateProperty); }
            set { SetValue(Rs232BaudRateProperty, value); }
        }

        /// <summary>
        /// Default None; routed to the parity field of whichever RS232 structure is active.
        /// </summary>
        public static readonly DependencyProperty Rs232ParityProperty =
            DependencyProperty.Register("Rs232Parity", typeof(RS232ParityCheck), typeof(UIEncoderSettings),
                new PropertyMetadata(RS232ParityCheck.None, OnRs232ParityChanged));
        public RS232ParityCheck Rs232Parity
        {
            get { return (RS232ParityCheck)GetValue(Rs232ParityProperty); }
            set { SetValue(Rs232ParityProperty, value); }
        }

        /// <summary>
        /// Default Five until sync runs; routed to the data-bit field of the active structure.
        /// </summary>
        public static readonly DependencyProperty Rs232DataBitsProperty =
            DependencyProperty.Register("Rs232DataBits", typeof(RS232DataBitCount), typeof(UIEncoderSettings),
                new PropertyMetadata(RS232DataBitCount.Five, OnRs232DataBitsChanged));
        public RS232DataBitCount Rs232DataBits
        {
            get { return (RS232DataBitCount)GetValue(Rs232DataBitsProperty); }
            set { SetValue(Rs232DataBitsProperty, value); }
        }

        /// <summary>
        /// Default One; routed to the stop-bit field of the active structure.
        /// </summary>
        public static readonly DependencyProperty Rs232StopBitsProperty =
            DependencyProperty.Register("Rs232StopBits", typeof(RS232StopBitCount), typeof(UIEncoderSettings),
                new PropertyMetadata(RS232StopBitCount.One, OnRs232StopBitsChanged));
        public RS232StopBitCount Rs232StopBits
        {
            get { return (RS232StopBitCount)GetValue(Rs232StopBitsProperty); }
            set { SetValue(Rs232StopBitsProperty, value); }
        }

        /// <summary>
        /// Default None; routed to the flow-control field of the active structure.
        /// </summary>
        public static readonly DependencyProperty Rs232FlowControlProperty =
            DependencyProperty.Register("Rs232FlowControl", typeof(RS232FlowControl), typeof(UIEncoderSettings),
                new PropertyMetadata(RS232FlowControl.None, OnRs232FlowControlChanged));
        public RS232FlowControl Rs232FlowControl
        {
            get { return (RS232FlowControl)GetValue(Rs232FlowControlProperty); }
            set { SetValue(Rs232FlowControlProperty, value); }
        }

        /// <summary>
        /// Default 10000. Only the newer structure has a TCP port, so its callback ignores changes
        /// in legacy mode, and sync reads it only in non-legacy mode.
        /// </summary>
        public static readonly DependencyProperty Rs232TcpPortProperty =
           DependencyProperty.Register("Rs232TcpPort", typeof(int), typeof(UIEncoderSettings),
               new PropertyMetadata(10000, OnRs232TcpPortChanged));
        public int Rs232TcpPort
        {
            get { return (int)GetValue(Rs232TcpPortProperty); }
            set { SetValue(Rs232TcpPortProperty, value); }
        }        
        #endregion

        #region Misc
        /// <summary>
        /// Public entry point for reloading every property from the core data: the base class
        /// refreshes its own properties first, then this class refreshes its own.
        /// </summary>
        public override void SyncControls()
        {
            base.SyncControls();
            SyncControlsInternal();
        }

        /// <summary>
        /// Has the signature of a collection's CollectionChanged handler. Whatever the change (add,
        /// remove or reset), it re-runs the address match so that a target added later can become
        /// the selection.
        /// </summary>
        public void UIRS232DecoderTargets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncMatchingRS232DecoderTarget();
        }

        /// <summary>
        /// Scans the model's RS232 targets in order and selects the first whose Address equals the
        /// target address stored in the active core structure; if none matches, Rs232TargetDecoder
        /// keeps its previous value. During sync the assignment is silent. From the collection
        /// handler internalUpdate is false, so a changed selection runs
        /// OnRs232TargetDecoderChanged, which writes the same address back and raises
        /// SignalSettingsChangedEvent.
        /// </summary>
        public void SyncMatchingRS232DecoderTarget()
        {
            foreach (UIRS232DecoderTarget target in UIDevice.UiModel.UIRS232Targets)
            {
                // The legacy choice does not change inside the loop; the two branches differ only
                // in which core structure supplies the address to compare.
                if (UseLegacyRS232Settings)
                {
                    if (target.Address == this.CoreEncoderSettings.RS232.TargetDeviceAddress)
                    {
                        Rs232TargetDecoder = target;
                        break;
                    }
                }
                else
                {
                    if (target.Address == CoreEncoderSettings.RS232Settings.TargetDeviceAddress)
                    {
                        Rs232TargetDecoder = target;
                        break;
                    }
                }                
            }
        }
        #endregion

        #region Dependency property OnChanged core functions

        /// <summary>
        /// Pattern shared by every callback below: cast the sender to this class, do nothing while
        /// internalUpdate is set, otherwise write the new value into the core data and raise
        /// SignalSettingsChangedEvent. The callbacks are static because dependency property
        /// metadata requires it, so instance state is reached through the cast.
        /// </summary>
        private static void OnCaptureAudioInPortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.CaptureData.AudioIn.Port = (AudioInPort)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same pattern; the bitrate enum is stored in CaptureData.AudioIn.Bitrate unchanged.
        /// </summary>
        private static void OnCaptureAudioBitrateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.CaptureData.AudioIn.Bitrate = (AudioBitrate)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same pattern for the sampling rate in CaptureData.AudioIn.SamplingRate.
        /// </summary>
        private static void OnCaptureAudioSamplingRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.CaptureData.AudioIn.SamplingRate = (AudioSamplingRate)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same pattern for the HDMI input divider.
        /// </summary>
        private static void OnCaptureHdmiVideoInFpsDividerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.CaptureData.HdmiVideoInFpsDivider = (CaptureFpsDivider)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Stores only the on/off flag; the delay is handled by its own callback.
        /// </summary>
        private static void OnCaptureStopOnSignalLossChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.CaptureData.StopCaptureOnInputSignalLoss = (bool)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The delay int is stored as it is, including zero or negative values.
        /// </summary>
        private static void OnCaptureStopOnSignalLossDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.CaptureData.NoSignalDelay = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Pass-through true selects Pt and false selects Eo. The custom-settings callback uses the
        /// opposite mapping, so turning either option on selects it in the core and turning it off
        /// selects the other.
        /// </summary>
        private static void OnVideoOutUsePassThroughChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (bool)e.NewValue;
                // e.g. unchecking pass-through stores Eo, the same core value that checking custom
                // settings would store.
                settings.CoreEncoderSettings.EncoderVideoOut.HdmiSignalPath = value ? HdmiSignalPath.Pt : HdmiSignalPath.Eo;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Mirror of the pass-through callback; see there for how the two properties share one core
        /// value.
        /// </summary>
        private static void OnVideoOutUseCustomSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (bool)e.NewValue;
                settings.CoreEncoderSettings.EncoderVideoOut.HdmiSignalPath = value ? HdmiSignalPath.Eo : HdmiSignalPath.Pt;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The address string is copied as it is, including an empty string.
        /// </summary>
        private static void OnMulticastIpAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.Multicast.MulticastIPAddress = (string)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Copied without a range check.
        /// </summary>
        private static void OnMulticastTimeToLiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.Multicast.MulticastTimeToLive = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Only FrameSizeOrigin changes; the stored width and height are left as they are, so
        /// switching back to Fixed reuses them.
        /// </summary>
        private static void OnEncodingForceFrameSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (bool)e.NewValue;
                settings.CoreEncoderSettings.EncodingData.FrameSizeOrigin = value ? FrameSizeOrigin.Fixed : FrameSizeOrigin.FromCaptureData;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Writes the width alone; the height keeps its stored value.
        /// </summary>
        private static void OnEncodingFrameSizeWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.FrameSize.Width = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Writes the height alone; the width keeps its stored value.
        /// </summary>
        private static void OnEncodingFrameSizeHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.FrameSize.Height = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Converts Mbit/s to the core's integer unit by multiplying by 1000 and truncating toward
        /// zero.
        /// </summary>
        private static void OnEncodingTargetBitRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                // e.g. 2.5 gives 2500 and 0.1234 gives 123. Sync divides by 1000.0, so a value
                // survives a round trip only to three decimal places.
                settings.CoreEncoderSettings.EncodingData.TargetBitrate = (int)((double)e.NewValue * 1000);
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The preset enum is stored unchanged.
        /// </summary>
        private static void OnEncodingStrategyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.Preset = (EncodingPreset)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Switching the rate type rewrites three core fields together: frame skipping, the P
        /// interval and fill bits.
        /// </summary>
        private static void OnEncodingBitRateTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                // ConstantBitRate is the only value treated as constant; any other enum value
                // takes the variable branch.
                bool isCbr = (BitRateEncodingType)e.NewValue == BitRateEncodingType.ConstantBitRate;
                int gopP;
                bool fillBits;
                if (isCbr)
                {
                    // Constant mode forces the core P interval to 1 and applies the fill-bits
                    // choice held in EncodingAllowFillBits; the UI's P interval property is left
                    // as it is.
                    gopP = 1;
                    fillBits = settings.EncodingAllowFillBits;
                }
                else
                {
                    // Variable mode restores the P interval from the UI property and always turns
                    // fill bits off. e.g. with a UI P interval of 3, choosing CBR stores 1 and
                    // going back to VBR stores 3 again.
                    gopP = settings.EncodingGopPFrameInterval;
                    fillBits = false;
                }
                // Frame skipping doubles as the stored marker of the rate type, since sync reads
                // EncodingBitRateType back from it.
                settings.CoreEncoderSettings.EncodingData.RateControl.AllowFrameSkipping = isCbr;
                settings.CoreEncoderSettings.EncodingData.Gop.PFrameInterval = gopP;
                settings.CoreEncoderSettings.EncodingData.RateControl.AllowFillingBits = fillBits;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Fill bits apply only to constant bit rate; see the condition below.
        /// </summary>
        private static void OnEncodingAllowFillBitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                // In variable mode the value stays only in the property. The event below is still
                // raised even though the core was not changed.
                if (settings.EncodingBitRateType == BitRateEncodingType.ConstantBitRate)
                    settings.CoreEncoderSettings.EncodingData.RateControl.AllowFillingBits = (bool)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnEncodingGopIFrameIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.Gop.IFrameInterval = (int)e.NewValue;
                settings.UpdateSubGopGridLengths();
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnEncodingGopPFrameIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                // Order matters: UpdateSubGopGridLengths reads EncodingBFrameGridLength, so that
                // length must be recomputed first.
                settings.CoreEncoderSettings.EncodingData.Gop.PFrameInterval = (int)e.NewValue;
                settings.UpdateBFrameGridLength();
                settings.UpdateSubGopGridLengths();
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The six QP callbacks copy one int each into RateControl; none clamps the value or
        /// compares it with its pair.
        /// </summary>
        private static void OnEncodingRateCtlQpMinIChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.RateControl.QPMinI = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnEncodingRateCtlQpMaxIChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.RateControl.QPMaxI = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnEncodingRateCtlQpMinPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.RateControl.QPMinP = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnEncodingRateCtlQpMaxPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.RateControl.QPMaxP = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnEncodingRateCtlQpMinBChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.RateControl.QPMinB = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnEncodingRateCtlQpMaxBChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.EncodingData.RateControl.QPMaxB = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The chosen port decides both output flags at once.
        /// </summary>
        private static void OnDisplayOutputPortInUseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (DisplayOutputPort)e.NewValue;
                // Hdmi gives HDMI on and VGA off, Vga the reverse, Both turns both on and None
                // turns both off.
                settings.CoreEncoderSettings.HdmiDisplay.Enable = value == DisplayOutputPort.Hdmi
                    || value == DisplayOutputPort.Both;
                settings.CoreEncoderSettings.EncoderVideoOut.EnableVgaOut = value == DisplayOutputPort.Vga
                    || value == DisplayOutputPort.Both;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The flag is stored as it is; the other recording fields are not touched.
        /// </summary>
        private static void OnRecordingEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (bool)e.NewValue;
                settings.CoreEncoderSettings.Recording.Enable = value;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The prefix is stored in Recording.BaseName unchanged.
        /// </summary>
        private static void OnRecordingFilePrefixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (string)e.NewValue;
                settings.CoreEncoderSettings.Recording.BaseName = value;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The path string is stored in Recording.Path unchanged.
        /// </summary>
        private static void OnRecordingNetworkPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (string)e.NewValue;
                settings.CoreEncoderSettings.Recording.Path = value;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Only the delayed flag changes; start time and duration keep their stored values.
        /// </summary>
        private static void OnRecordingIsDelayedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (bool)e.NewValue;
                settings.CoreEncoderSettings.Recording.IsDelayed = value;  
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The core keeps the start time as a SystemTime built from the chosen DateTime.
        /// </summary>
        private static void OnRecordingDelayedStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (DateTime)e.NewValue;
                settings.CoreEncoderSettings.Recording.DelayedStartTime = new SystemTime(value);
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The path is stored first, then the full address is rebuilt from the current property
        /// values.
        /// </summary>
        private static void OnRtspStreamAddressPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (string)e.NewValue;
                settings.CoreEncoderSettings.RTSP.Path = value;
                // Rebuilt before the event is raised, so FullRtspStreamAddress already matches
                // when the event fires.
                settings.UpdateFullStreamAddress();
                settings.SignalSettingsChangedEvent();
            }

        }

        /// <summary>
        /// Same sequence as the path callback, for the port.
        /// </summary>
        private static void OnRtspStreamAddressPortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (int)e.NewValue;
                settings.CoreEncoderSettings.RTSP.Port = value;
                settings.UpdateFullStreamAddress();
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The stream action enum is stored unchanged.
        /// </summary>
        private static void OnActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreEncoderSettings.Action = (StreamAction)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }

        }

        private static void OnRs232ModeInUseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                // Legacy mode knows only on or off: Conduit enables the port and any other value
                // disables it, including Tcp_Server, which sync never offers in that mode.
                var value = (RS232EnableMode)e.NewValue;
                if (settings.UseLegacyRS232Settings)
                {
                    settings.CoreEncoderSettings.RS232.Enable = value == RS232EnableMode.Conduit;
                }
                else
                {
                    // In the newer structure Conduit and Tcp_Server enable the port. Disabled
                    // clears Enable but leaves Mode and TcpMode as they were, so Mode stays
                    // defined and the next sync still uses the newer structure.
                    bool enabled = value == RS232EnableMode.Conduit || value == RS232EnableMode.Tcp_Server;
                    settings.CoreEncoderSettings.RS232Settings.Enable = enabled;
                    if (enabled)
                    {
                        settings.CoreEncoderSettings.RS232Settings.Mode =
                            value == RS232EnableMode.Conduit ? RS232Mode.Conduit : RS232Mode.Tcp;
                        // Conduit also stores TcpMode Client and only Tcp_Server yields Server;
                        // e.g. Conduit gives Mode Conduit with TcpMode Client, and Tcp_Server
                        // gives Mode Tcp with TcpMode Server.
                        settings.CoreEncoderSettings.RS232Settings.TcpMode =
                            value == RS232EnableMode.Tcp_Server ? RS232TcpMode.Server : RS232TcpMode.Client;
                    }
                }
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Writes the chosen target's address into the active structure and mirrors it for display.
        /// </summary>
        private static void OnRs232TargetDecoderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (UIRS232DecoderTarget)e.NewValue;
                // A null selection, or a target without an address, is ignored: the core keeps its
                // old address and no event is raised.
                if (value != null && value.Address != null)
                {
                    if (settings.UseLegacyRS232Settings)
                    {
                        settings.CoreEncoderSettings.RS232.TargetDeviceAddress = value.Address.ToString();
                        // Rs232TargetAddress has no callback, so this mirror assignment has no
                        // further side effects.
                        settings.Rs232TargetAddress = settings.CoreEncoderSettings.RS232.TargetDeviceAddress;
                    }
                    else
                    {
                        settings.CoreEncoderSettings.RS232Settings.TargetDeviceAddress = value.Address.ToString();
                        settings.Rs232TargetAddress = settings.CoreEncoderSettings.RS232Settings.TargetDeviceAddress;
                    }
                    settings.SignalSettingsChangedEvent();
                }
            }
        }

        /// <summary>
        /// Like the other serial-parameter callbacks, this writes only to the structure
        /// UseLegacyRS232Settings selects at the moment of the change; the other structure keeps
        /// its old value.
        /// </summary>
        private static void OnRs232BaudRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (RS232BaudRate)e.NewValue;
                if (settings.UseLegacyRS232Settings)
                {
                    settings.CoreEncoderSettings.RS232.BaudRate = value;
                }
                else
                {
                    settings.CoreEncoderSettings.RS232Settings.BaudRate = value;
                }
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same routing as the baud rate.
        /// </summary>
        private static void OnRs232ParityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (RS232ParityCheck)e.NewValue;
                if (settings.UseLegacyRS232Settings)
                {
                    settings.CoreEncoderSettings.RS232.Parity = value;
                }
                else
                {
                    settings.CoreEncoderSettings.RS232Settings.Parity = value;
                }
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same routing as the baud rate.
        /// </summary>
        private static void OnRs232DataBitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (RS232DataBitCount)e.NewValue;
                if (settings.UseLegacyRS232Settings)
                {
                    settings.CoreEncoderSettings.RS232.DataBits = value;
                }
                else
                {
                    settings.CoreEncoderSettings.RS232Settings.DataBits = value;
                }
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same routing as the baud rate.
        /// </summary>
        private static void OnRs232StopBitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (RS232StopBitCount)e.NewValue;
                if (settings.UseLegacyRS232Settings)
                {
                    settings.CoreEncoderSettings.RS232.StopBits = value;
                }
                else
                {
                    settings.CoreEncoderSettings.RS232Settings.StopBits = value;
                }
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same routing as the baud rate.
        /// </summary>
        private static void OnRs232FlowControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            if (settings.internalUpdate == false)
            {
                var value = (RS232FlowControl)e.NewValue;
                if (settings.UseLegacyRS232Settings)
                {
                    settings.CoreEncoderSettings.RS232.FlowControl = value;
                }
                else
                {
                    settings.CoreEncoderSettings.RS232Settings.FlowControl = value;
                }
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnRs232TcpPortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIEncoderSettings;
            // The TCP port exists only in the newer structure, so changes made in legacy mode are
            // dropped without an event.
            if (settings.internalUpdate == false && settings.UseLegacyRS232Settings == false)
            {
                var value = (int)e.NewValue;
                settings.CoreEncoderSettings.RS232Settings.TcpPort = value;
                settings.SignalSettingsChangedEvent();
            }
        }

        #endregion

        #region Object event handlers
        /// <summary>
        /// The view model reports a TimeSpan, while the core keeps whole seconds, truncating any
        /// fraction; e.g. 1 min 30.9 s stores 90.
        /// </summary>
        private void RecordingMaxFileDuration_TimeSpanChanged(object sender, TimeSpanEventArgs e)
        {
            if (internalUpdate == false)
            {
                CoreEncoderSettings.Recording.MaxFileDuration = (int)e.TimeSpan.TotalSeconds;
                SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Same conversion as the maximum file duration, stored in Recording.DelayedDuration.
        /// </summary>
        private void RecordingDelayedDuration_TimeSpanChanged(object sender, TimeSpanEventArgs e)
        {
            if (internalUpdate == false)
            {
                CoreEncoderSettings.Recording.DelayedDuration = (int)e.TimeSpan.TotalSeconds;
                SignalSettingsChangedEvent();
            }
        }
        #endregion

        #region Internal implementation
        /// <summary>
        /// Copies the core data into every property in one pass. With internalUpdate set, no
        /// callback writes back or raises an event, and none of the callbacks' side effects run
        /// either. The grid lengths, the RS232 target match and the full RTSP address are therefore
        /// computed by explicit calls near the end.
        /// </summary>
        void SyncControlsInternal()
        {
            internalUpdate = true;

            // Audio
            CaptureAudioInPort = CoreEncoderSettings.CaptureData.AudioIn.Port;
            CaptureAudioBitrate = CoreEncoderSettings.CaptureData.AudioIn.Bitrate;
            CaptureAudioSamplingRate = CoreEncoderSettings.CaptureData.AudioIn.SamplingRate;

            // Video in and out
            CaptureHdmiVideoInFpsDivider = CoreEncoderSettings.CaptureData.HdmiVideoInFpsDivider;
            CaptureStopOnSignalLossDelay = CoreEncoderSettings.CaptureData.NoSignalDelay;
            CaptureStopOnSignalLoss = CoreEncoderSettings.CaptureData.StopCaptureOnInputSignalLoss;
            // Both booleans come from one core value, so at most one is true, and both are false
            // if the path is neither Eo nor Pt.
            VideoOutUseCustomSettings = CoreEncoderSettings.EncoderVideoOut.HdmiSignalPath == HdmiSignalPath.Eo;
            VideoOutUsePassThrough = CoreEncoderSettings.EncoderVideoOut.HdmiSignalPath == HdmiSignalPath.Pt;
            MulticastIpAddress = CoreEncoderSettings.Multicast.MulticastIPAddress;
            MulticastTimeToLive = CoreEncoderSettings.Multicast.MulticastTimeToLive;

            // Encoding
            EncodingForceFrameSize = CoreEncoderSettings.EncodingData.FrameSizeOrigin == FrameSizeOrigin.Fixed;
            EncodingFrameSizeWidth = CoreEncoderSettings.EncodingData.FrameSize.Width;
            EncodingFrameSizeHeight = CoreEncoderSettings.EncodingData.FrameSize.Height;
            // Converts the integer core bitrate to Mbit/s; e.g. 2500 becomes 2.5. Dividing by
            // 1000.0 keeps the fraction, which integer division would drop.
            EncodingTargetBitRate = CoreEncoderSettings.EncodingData.TargetBitrate / 1000.0;
            EncodingStrategy = CoreEncoderSettings.EncodingData.Preset;
            // The rate type is not stored in the core; it is read back from the frame-skipping
            // flag that the rate-type callback sets.
            EncodingBitRateType = CoreEncoderSettings.EncodingData.RateControl.AllowFrameSkipping ? BitRateEncodingType.ConstantBitRate : BitRateEncodingType.VariableBitRate;
            EncodingAllowFillBits = CoreEncoderSettings.EncodingData.RateControl.AllowFillingBits;
            EncodingGopIFrameInterval = CoreEncoderSettings.EncodingData.Gop.IFrameInterval;
            EncodingGopPFrameInterval = CoreEncoderSettings.EncodingData.Gop.PFrameInterval;
            EncodingRateCtlQpMinI = CoreEncoderSettings.EncodingData.RateControl.QPMinI;
            EncodingRateCtlQpMaxI = CoreEncoderSettings.EncodingData.RateControl.QPMaxI;
            EncodingRateCtlQpMinP = CoreEncoderSettings.EncodingData.RateControl.QPMinP;
            EncodingRateCtlQpMaxP = CoreEncoderSettings.EncodingData.RateControl.QPMaxP;
            EncodingRateCtlQpMinB = CoreEncoderSettings.EncodingData.RateControl.QPMinB;
            EncodingRateCtlQpMaxB = CoreEncoderSettings.EncodingData.RateControl.QPMaxB;

            // Recording (only parameters relevant for the Encoder)
            RecordingEnable = CoreEncoderSettings.Recording.Enable;
            RecordingFilePrefix = CoreEncoderSettings.Recording.BaseName;
            // Assigning TimeSpan raises TimeSpanChanged, but the handler returns because
            // internalUpdate is set.
            RecordingMaxFileDuration.TimeSpan = TimeSpan.FromSeconds(CoreEncoderSettings.Recording.MaxFileDuration);
            RecordingNetworkPath = CoreEncoderSettings.Recording.Path;
            RecordingIsDelayed = CoreEncoderSettings.Recording.IsDelayed;
            RecordingDelayedDuration.TimeSpan = TimeSpan.FromSeconds(CoreEncoderSettings.Recording.DelayedDuration);
            SystemTime st = CoreEncoderSettings.Recording.DelayedStartTime;
            DateTime currentDateTime = DateTime.Now;
            // A missing start time is replaced by the current local time with the seconds and
            // smaller units dropped, e.g. 14:37:52.8 becomes 14:37:00. The substitute is not
            // written back to the core, because the callback is suppressed.
            RecordingDelayedStartTime = st != null ? st.DateTime : new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, currentDateTime.Minute, 0);
            // Inverse of the callback's mapping: the two core flags select one of the four enum
            // values.
            if (CoreEncoderSettings.EncoderVideoOut.EnableVgaOut && CoreEncoderSettings.HdmiDisplay.Enable)
                DisplayOutputPortInUse = DisplayOutputPort.Both;
            else if (!CoreEncoderSettings.EncoderVideoOut.EnableVgaOut && CoreEncoderSettings.HdmiDisplay.Enable)
                DisplayOutputPortInUse = DisplayOutputPort.Hdmi;
            else if (CoreEncoderSettings.EncoderVideoOut.EnableVgaOut && !CoreEncoderSettings.HdmiDisplay.Enable)
                DisplayOutputPortInUse = DisplayOutputPort.Vga;
            else
                DisplayOutputPortInUse = DisplayOutputPort.None;

            // The B length comes first, since the sub-GOP lengths read it.
            UpdateBFrameGridLength();
            UpdateSubGopGridLengths();

            // RTSP address
            RtspStreamAddressPath = CoreEncoderSettings.RTSP.Path;
            RtspStreamAddressPort = CoreEncoderSettings.RTSP.Port;

            // Action
            Action = CoreEncoderSettings.Action;

            // A newer structure whose Mode is Undefined is taken to mean that the legacy structure
            // is in use. This flag must be set before the RS232 properties below are filled, and
            // the callbacks use it to route later edits.
            UseLegacyRS232Settings = CoreEncoderSettings.RS232Settings.Mode == RS232Mode.Undefined;

            if (UseLegacyRS232Settings)
            {
                // Legacy mode has no TCP option, so only two modes are offered.
                Rs232AvailableModes = new List<RS232EnableMode>() { RS232EnableMode.Disabled, RS232EnableMode.Conduit };
            }
            else
            {
                Rs232AvailableModes = new List<RS232EnableMode>() { RS232EnableMode.Disabled, RS232EnableMode.Conduit, RS232EnableMode.Tcp_Server };
            }

            if (UseLegacyRS232Settings)
            {
                // The legacy structure has only an Enable flag: true shows Conduit and false shows
                // Disabled.
                Rs232ModeInUse = CoreEncoderSettings.RS232.Enable ? RS232EnableMode.Conduit : RS232EnableMode.Disabled;
                Rs232BaudRate = CoreEncoderSettings.RS232.BaudRate;
                Rs232Parity = CoreEncoderSettings.RS232.Parity;
                Rs232DataBits = CoreEncoderSettings.RS232.DataBits;
                Rs232StopBits = CoreEncoderSettings.RS232.StopBits;
                Rs232FlowControl = CoreEncoderSettings.RS232.FlowControl;
                Rs232TargetAddress = CoreEncoderSettings.RS232.TargetDeviceAddress;
            }
            else
            {
                // If the port is enabled with a Mode other than Conduit or Tcp, Rs232ModeInUse
                // keeps whatever value it held before.
                if (CoreEncoderSettings.RS232Settings.Enable)
                {
                    if (CoreEncoderSettings.RS232Settings.Mode == RS232Mode.Conduit)
                    {
                        Rs232ModeInUse = RS232EnableMode.Conduit;
                    }
                    else if (CoreEncoderSettings.RS232Settings.Mode == RS232Mode.Tcp)
                    {
                        Rs232ModeInUse = RS232EnableMode.Tcp_Server;
                    }
                }
                else
                {
                    Rs232ModeInUse = RS232EnableMode.Disabled;
                }
                // The TCP port is loaded only here, since the legacy structure has none.
                Rs232TcpPort = CoreEncoderSettings.RS232Settings.TcpPort;
                Rs232BaudRate = CoreEncoderSettings.RS232Settings.BaudRate;
                Rs232Parity = CoreEncoderSettings.RS232Settings.Parity;
                Rs232DataBits = CoreEncoderSettings.RS232Settings.DataBits;
                Rs232StopBits = CoreEncoderSettings.RS232Settings.StopBits;
                Rs232FlowControl = CoreEncoderSettings.RS232Settings.FlowControl;
                Rs232TargetAddress = CoreEncoderSettings.RS232Settings.TargetDeviceAddress;
            }
            // Runs with internalUpdate still set, so selecting the matching target neither writes
            // back nor raises an event.
            SyncMatchingRS232DecoderTarget();

            // Built after the RTSP path and port are loaded, because the callbacks that would
            // normally rebuild it are suppressed.
            UpdateFullStreamAddress();
            // From here on, property changes are treated as edits and written to the core.
            internalUpdate = false;
        }

        void UpdateFullStreamAddress()
        {
            FullRtspStreamAddress = string.Format("rtsp://{0}:{1}/{2}", Encoder.IPAddress, RtspStreamAddressPort, RtspStreamAddressPath);
        }

        void UpdateBFrameGridLength()
        {
            // Treats the P interval minus one as the number of B frames between references: P 3
            // gives a star weight of 2, and P 1 or less gives 0.
            double bFramesCount = Math.Max(0, EncodingGopPFrameInterval - 1);
            EncodingBFrameGridLength = new GridLength(bFramesCount, GridUnitType.Star);
        }

        void UpdateSubGopGridLengths()
        {
            double length;
            // It is possible to exceed the max length of the sub_GOP so it must be prevented
            length = Math.Max(0, Math.Min(((int)EncodingBFrameGridLength.Value), EncodingGopIFrameInterval - 3 - ((int)EncodingBFrameGridLength.Value)));
            // For a short GOP the second B segment shrinks or vanishes: I 5 with b 2 gives min(2,
            // 0) = 0, and the outer Max keeps the result from going negative for smaller I.
            EncodingSecondBFrameGridLength = new GridLength(length, GridUnitType.Star);
            length = Math.Max(0, Math.Min(1, EncodingGopIFrameInterval - 2 - ((int)EncodingBFrameGridLength.Value)));
            EncodingSecondPFrameGridLength = new GridLength(length, GridUnitType.Star);

            EncodingMaximumPIntervalValue = Math.Min(6, EncodingGopIFrameInterval - 1);
            EncodingMinimumIFrameIntervalValue = EncodingGopPFrameInterval + 1;
        }
        #endregion

    }
}
