/*
 * Binds a decoder's settings to the screen as dependency properties and writes user edits back
 * into the core DecoderSettingsData. Values come in through SyncControlsInternal, which runs at
 * construction and from SyncControls and sets internalUpdate so that the change callbacks skip the
 * write-back. A user edit reaches a callback with internalUpdate false, which updates the core
 * settings and calls SignalSettingsChangedEvent. The chosen decoding source is worked out from the
 * stream address by matching it against the model's decoding sources, and the viewport properties
 * only recompute ViewportExceedsCurrentStream.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Decoder settings view model: the decoding source and stream address of the first stream,
    /// the fail-safe use, the output port, the viewport and the RS-232 TCP port. The base class's
    /// output editors show the decoder's own video output (DecoderVideoOut).
    /// </summary>
    internal class UIDecoderSettings : UIDeviceSettings
    {
        /// <summary>
        /// WPF runs this callback, and those of the next three properties, only when the value
        /// really changes, so setting the same value again writes nothing to the core settings.
        /// </summary>
        public static readonly DependencyProperty StreamAddressProperty =
            DependencyProperty.Register("StreamAddress", typeof(string), typeof(UIDecoderSettings),
            new PropertyMetadata(string.Empty, OnStreamAddressChanged));

        public static readonly DependencyProperty DecodingSourceProperty =
            DependencyProperty.Register("DecodingSource", typeof(UIDecodingSource), typeof(UIDecoderSettings),
            new PropertyMetadata(null, OnDecodingSourceChanged));

        public static readonly DependencyProperty EnableFailsafeProperty =
            DependencyProperty.Register("EnableFailsafe", typeof(bool), typeof(UIDecoderSettings),
            new PropertyMetadata(false, OnEnableFailsafeChanged));

        public static readonly DependencyProperty FailsafeDelayProperty =
            DependencyProperty.Register("FailsafeDelay", typeof(int), typeof(UIDecoderSettings),
            new PropertyMetadata(0, OnFailsafeDelayChanged));

        public static readonly DependencyProperty DisplayOutputPortInUseProperty =
            DependencyProperty.Register("DisplayOutputPortInUse", typeof(DisplayOutputPort), typeof(UIDecoderSettings),
            new PropertyMetadata(DisplayOutputPort.None, OnDisplayOutputPortInUseChanged));

        /// <summary>
        /// The viewport and the decoder's RS-232 TCP port have no place in the core decoder
        /// settings, so they are kept on screen only.
        /// </summary>
        public static readonly DependencyProperty ViewPortLeftSideProperty =
            DependencyProperty.Register("ViewPortLeftSide", typeof(int), typeof(UIDecoderSettings),
            new PropertyMetadata(0, OnViewportChanged));

        public static readonly DependencyProperty ViewPortWidthProperty =
            DependencyProperty.Register("ViewPortWidth", typeof(int), typeof(UIDecoderSettings),
            new PropertyMetadata(0, OnViewportChanged));

        /// <summary>
        /// Computed by UpdateViewportExceedsCurrentStream whenever either viewport value changes;
        /// it has no callback and never reaches the core settings.
        /// </summary>
        public static readonly DependencyProperty ViewportExceedsCurrentStreamProperty =
            DependencyProperty.Register("ViewportExceedsCurrentStream", typeof(bool), typeof(UIDecoderSettings));

        /// <summary>
        /// Defaults to 10000 and has no callback, so edits neither touch the core settings nor
        /// signal a change.
        /// </summary>
        public static readonly DependencyProperty Rs232TcpPortProperty =
            DependencyProperty.Register("Rs232TcpPort", typeof(int), typeof(UIDecoderSettings),
            new PropertyMetadata(10000));

        /// <summary>
        /// While true, change callbacks neither write to the core settings nor signal a change.
        /// </summary>
        private bool internalUpdate;

        public UIDecoderSettings(UIDecoder uiDecoder, DecoderSettingsData settings, List<DisplayOutputPort> outputPorts)
            : base(uiDecoder, settings, outputPorts)
        {
            // Fills the properties from the core settings under internalUpdate, so building the
            // object signals no change.
            SyncControlsInternal();
        }

        public DecoderSettingsData CoreDecoderSettings
        {
            // Null when the stored settings are not DecoderSettingsData, and every callback and
            // VideoOut would then throw.
            get { return CoreDeviceSettings as DecoderSettingsData; }
            set { CoreDeviceSettings = value; }
        }

        public string StreamAddress
        {
            get { return (string)GetValue(StreamAddressProperty); }
            set { SetValue(StreamAddressProperty, value); }
        }

        public UIDecodingSource DecodingSource
        {
            get { return (UIDecodingSource)GetValue(DecodingSourceProperty); }
            set { SetValue(DecodingSourceProperty, value); }
        }

        public bool EnableFailsafe
        {
            get { return (bool)GetValue(EnableFailsafeProperty); }
            set { SetValue(EnableFailsafeProperty, value); }
        }

        public int FailsafeDelay
        {
            get { return (int)GetValue(FailsafeDelayProperty); }
            set { SetValue(FailsafeDelayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the output port in use, one of UIDecoder.DecoderOutputPorts (None or Hdmi).
        /// </summary>
        public DisplayOutputPort DisplayOutputPortInUse
        {
            get { return (DisplayOutputPort)GetValue(DisplayOutputPortInUseProperty); }
            set { SetValue(DisplayOutputPortInUseProperty, value); }
        }

        public int ViewPortLeftSide
        {
            get { return (int)GetValue(ViewPortLeftSideProperty); }
            set { SetValue(ViewPortLeftSideProperty, value); }
        }

        public int ViewPortWidth
        {
            get { return (int)GetValue(ViewPortWidthProperty); }
            set { SetValue(ViewPortWidthProperty, value); }
        }

        public bool ViewportExceedsCurrentStream
        {
            get { return (bool)GetValue(ViewportExceedsCurrentStreamProperty); }
            set { SetValue(ViewportExceedsCurrentStreamProperty, value); }
        }

        public int Rs232TcpPort
        {
            get { return (int)GetValue(Rs232TcpPortProperty); }
            set { SetValue(Rs232TcpPortProperty, value); }
        }

        protected override VideoOutData VideoOut
        {
            // Also drives DisplayOutputPortInUse: an enabled output shows as Hdmi, otherwise None.
            get { return CoreDecoderSettings.DecoderVideoOut; }
        }

        public override void SyncControls()
        {
            base.SyncControls();
            // Refreshes the decoder properties after the base ones, again under internalUpdate so
            // no change is signalled.
            SyncControlsInternal();
        }

        public void UIDecodingSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the model's decoding sources re-resolves the selection, because the
            // matching entry may have been added or removed.
            SyncMatchingDecodingSource();
        }

        /// <summary>
        /// Selects the decoding source whose encoder streams at the stream address, else the
        /// user-defined entry.
        /// </summary>
        public void SyncMatchingDecodingSource()
        {
            UIDecodingSource match = null;
            foreach (UIDecodingSource source in UIDevice.UiModel.UIDecodingSources)
            {
                // An encoder entry matches when its stream address equals StreamAddress, and a
                // later match replaces an earlier one. A user-defined entry is taken only while
                // nothing has matched yet. E.g. [UserDefined, EncoderA at X] with address X:
                // UserDefined is taken first, then EncoderA replaces it; with address Y,
                // UserDefined stays. With no match and no user-defined entry, the result is null.
                if (source.Encoder != null ? source.Encoder.UiEncoderInfo.StreamAddress == StreamAddress : source.SourceType == UIDecodingSourceType.UserDefined && match == null)
                {
                    match = source;
                }
            }

            // Saves and restores the flag instead of clearing it, because SyncControlsInternal
            // calls this while already inside its own internal update. The flag also stops
            // OnDecodingSourceChanged from copying an encoder's address back into StreamAddress.
            bool wasInternal = internalUpdate;
            internalUpdate = true;
            DecodingSource = match;
            internalUpdate = wasInternal;
        }

        /// <summary>
        /// Flags a viewport reaching past the width of the stream being decoded.
        /// </summary>
        public void UpdateViewportExceedsCurrentStream()
        {
            // Throws if UIDevice is not a UIDecoder.
            VideoMode mode = ((UIDecoder)UIDevice).UiDecoderInfo.DecodingStreamVideoMode;
            // E.g. left 1500 and width 600 on a 1920-wide stream: 2100 > 1920, so it is flagged. A
            // null mode, a null frame size or a zero width leaves it false.
            ViewportExceedsCurrentStream = mode != null && mode.FrameSize != null && mode.FrameSize.Width > 0
                && ViewPortLeftSide + ViewPortWidth > mode.FrameSize.Width;
        }

        private void SyncControlsInternal()
        {
            internalUpdate = true;
            DecodingStreamData stream;
            // Only Stream1 is shown; a missing entry shows an empty address.
            StreamAddress = CoreDecoderSettings.StreamDataByStreamId.TryGetValue(DecodeStreamId.Stream1, out stream) ? stream.StreamAddress : string.Empty;
            EnableFailsafe = CoreDecoderSettings.EnableFailsafe;
            FailsafeDelay = CoreDecoderSettings.FailsafeDelay;
            DisplayOutputPortInUse = VideoOut.Enable ? DisplayOutputPort.Hdmi : DisplayOutputPort.None;
            // Runs after StreamAddress is set, so the match uses the new address.
            SyncMatchingDecodingSource();
            internalUpdate = false;
        }

        private static void OnStreamAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDecoderSettings;
            if (settings.internalUpdate == false)
            {
                // Stores a new Stream1 entry with only its address set, replacing the previous
                // entry object.
                settings.CoreDecoderSettings.StreamDataByStreamId[DecodeStreamId.Stream1] = new DecodingStreamData { StreamAddress = (string)e.NewValue };
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnDecodingSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDecoderSettings;
            var source = e.NewValue as UIDecodingSource;
            // Choosing an encoder takes its stream address; the user-defined entry keeps the typed one.
            if (settings.internalUpdate == false && source != null && source.Encoder != null)
            {
                // Goes through OnStreamAddressChanged, which writes the core settings and signals
                // the change; the source itself is never stored in the core settings.
                settings.StreamAddress = source.Encoder.UiEncoderInfo.StreamAddress;
            }
        }

        private static void OnEnableFailsafeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDecoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreDecoderSettings.EnableFailsafe = (bool)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnFailsafeDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDecoderSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreDecoderSettings.FailsafeDelay = (int)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnDisplayOutputPortInUseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDecoderSettings;
            if (settings.internalUpdate == false)
            {
                // Only Hdmi enables the output; None and any other port disable it.
                settings.VideoOut.Enable = (DisplayOutputPort)e.NewValue == DisplayOutputPort.Hdmi;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Runs for internal and user changes alike, since it only recomputes the flag and writes
        /// nothing to the core settings.
        /// </summary>
        private static void OnViewportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UIDecoderSettings).UpdateViewportExceedsCurrentStream();
        }
    }
}
