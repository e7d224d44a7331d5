/*
 * Exposes a decoder's decoding settings as WPF dependency properties that the UI binds to, backed
 * by a DecodingParameters object used as a scratch pad. Data moves in two directions: SyncControls
 * copies the working parameters into the properties, and each property's change callback copies a
 * user edit back into the working parameters and sets IsDirty. The internalUpdate flag keeps the
 * two directions apart, so values loaded by SyncControls neither write back nor mark the object
 * dirty. New parameter sets arrive through the constructor or SyncParameters, and both end in
 * SyncControls, leaving IsDirty false.
 */
using System;
using System.Text;
using System.Windows;

using open = Garvevik.Common;
using dec = Garvevik.Decoder.Common;
using pos = ValtaNix.Core;

namespace ValtaNix.UI {
    /// <summary>
    /// Derives from DependencyObject because GetValue, SetValue and the change callbacks come from
    /// the dependency property system. Instances are therefore tied to the thread that created
    /// them.
    /// </summary>
    internal class UIDecodingParameters : DependencyObject {

        #region Dependency Properties
        /// <summary>
        /// Registered without metadata, so it has no change callback and starts as false. Setting
        /// it never touches the working parameters.
        /// </summary>
        public static readonly DependencyProperty IsDirtyProperty =
            DependencyProperty.Register("IsDirty",
                typeof(Boolean),
                typeof(UIDecodingParameters));

        /// <summary>
        /// These registered defaults are replaced by SyncControls whenever working parameters are
        /// present. They are 1 for Latency and MaxLateness, 0 for render delay and viewport values,
        /// UdpUnicast and an empty address. A loaded value equal to its default raises no callback,
        /// which has no effect because callbacks are muted during loading anyway.
        /// </summary>
        public static readonly DependencyProperty LatencyProperty =
            DependencyProperty.Register("Latency",
                typeof(uint),
                typeof(UIDecodingParameters),
                new PropertyMetadata((uint)1, new PropertyChangedCallback(OnLatencyChanged)));

        public static readonly DependencyProperty MaxLatenessProperty =
            DependencyProperty.Register("MaxLateness",
                typeof(uint),
                typeof(UIDecodingParameters),
                new PropertyMetadata((uint)1, new PropertyChangedCallback(OnMaxLatenessChanged)));

        public static readonly DependencyProperty RenderDelayProperty =
            DependencyProperty.Register("RenderDelay",
                typeof(uint),
                typeof(UIDecodingParameters),
                new PropertyMetadata((uint)0, new PropertyChangedCallback(OnRenderDelayChanged)));

        public static readonly DependencyProperty EnableViewportProperty =
            DependencyProperty.Register("EnableViewport",
                typeof(bool),
                typeof(UIDecodingParameters),
                new PropertyMetadata(false, new PropertyChangedCallback(OnEnableViewportChanged)));

        /// <summary>
        /// Viewport origin properties are signed and size properties unsigned; the callbacks unbox
        /// e.NewValue with exactly these types.
        /// </summary>
        public static readonly DependencyProperty ViewportLeftSideProperty =
            DependencyProperty.Register("ViewportLeftSide",
                typeof(int),
                typeof(UIDecodingParameters),
                new PropertyMetadata(0, new PropertyChangedCallback(OnViewportLeftSideChanged)));

        public static readonly DependencyProperty ViewportTopSideProperty =
            DependencyProperty.Register("ViewportTopSide",
                typeof(int),
                typeof(UIDecodingParameters),
                new PropertyMetadata(0, new PropertyChangedCallback(OnViewportTopSideChanged)));


        public static readonly DependencyProperty ViewportWidthProperty =
            DependencyProperty.Register("ViewportWidth",
                typeof(uint),
                typeof(UIDecodingParameters),
                new PropertyMetadata((uint)0, new PropertyChangedCallback(OnViewportWidthChanged)));

        public static readonly DependencyProperty ViewportHeightProperty =
            DependencyProperty.Register("ViewportHeight",
                typeof(uint),
                typeof(UIDecodingParameters),
                new PropertyMetadata((uint)0, new PropertyChangedCallback(OnViewportHeightChanged)));

        /// <summary>
        /// Defaults to UdpUnicast, the same value SyncControls falls back to for any core protocol
        /// other than UdpMulticast.
        /// </summary>
        public static readonly DependencyProperty StreamingProtocolProperty =
            DependencyProperty.Register("StreamingProtocol",
                typeof(SupportedStreamingProtocols),
                typeof(UIDecodingParameters),
                new PropertyMetadata(SupportedStreamingProtocols.UdpUnicast,
                    new PropertyChangedCallback(OnStreamingProtocolChanged)));

        public static readonly DependencyProperty StreamAddressProperty =
            DependencyProperty.Register("StreamAddress",
                typeof(string),
                typeof(UIDecodingParameters),
                new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnStreamAddressChanged)));

        #endregion

        // Working params are directly linked to the UI. UI changes the working params
        // ,e.g. working params are kind of like the "scratch pad". Can be applied as changes or reverted back
        private dec.DecodingParameters workingParams = null;
        
        // This flag is set true when we are updating UI. This prevents uninv loops triggered by dependency settings
        private bool internalUpdate = false;

        #region Constructors
        /// <summary>
        /// Loads the properties from the given parameters at once, so a new instance shows the
        /// device's values with IsDirty false.
        /// </summary>
        public UIDecodingParameters(dec.DecodingParameters workingParams) {

            this.workingParams = workingParams;

            SyncControls();

        }
        #endregion

        #region Properties
        /// <summary>
        /// Is this different from what the device has currently?
        /// </summary>
        public bool IsDirty {
            get {
                return (Boolean)GetValue(IsDirtyProperty);
            }
            set {
                SetValue(IsDirtyProperty, value);
            }
        }

        /// <summary>
        /// Decoding Latency in milliseconds
        /// </summary>
        public uint Latency {
            get {
                return (uint)GetValue(LatencyProperty);
            }
            // WPF bindings call SetValue directly and bypass this setter, so all reaction to a
            // change has to live in the callbacks further down, not in the wrappers.
            set {
                SetValue(LatencyProperty, value);
            }
        }

        /// <summary>
        /// Decoding MaxLateness in milliseconds
        /// </summary>
        public uint MaxLateness {
            get {
                return (uint)GetValue(MaxLatenessProperty);
            }
            set {
                SetValue(MaxLatenessProperty, value);
            }
        }

        /// <summary>
        /// Render Delay time in ms
        /// </summary>
        public uint RenderDelay {
            get {
                return (uint)GetValue(RenderDelayProperty);
            }
            set {
                SetValue(RenderDelayProperty, value);
            }
        }
        /// <summary>
        /// Is viewport enabled?
        /// </summary>
        public Boolean EnableViewport {
            get {
                return (Boolean)GetValue(EnableViewportProperty);
            }
            set {
                SetValue(EnableViewportProperty, value);
            }
        }
       
        public int ViewportLeftSide {
            get {
                return (int)GetValue(ViewportLeftSideProperty);
            }
            set {
                SetValue(ViewportLeftSideProperty, value);
            }
        }
        public int ViewportTopSide {
            get {
                return (int)GetValue(ViewportTopSideProperty);
            }
            set {
                SetValue(ViewportTopSideProperty, value);
            }
        }
        public uint ViewportWidth {
            get {
                return (uint)GetValue(ViewportWidthProperty);
            }
            set {
                SetValue(ViewportWidthProperty, value);
            }
        }
        public uint ViewportHeight {
            get {
                return (uint)GetValue(ViewportHeightProperty);
            }
            set {
                SetValue(ViewportHeightProperty, value);
            }
        }

        public SupportedStreamingProtocols StreamingProtocol {
            get {
                return (SupportedStreamingProtocols)GetValue(StreamingProtocolProperty);
            }
            set {
                SetValue(StreamingProtocolProperty, value);
            }
        }

        public string StreamAddress {
            get {
                return (string)GetValue(StreamAddressProperty);
            }
            set {
                SetValue(StreamAddressProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Called after a successful apply to swap in a fresh parameter set. The field must be
        /// replaced before SyncControls runs, because SyncControls reads from it and then clears
        /// IsDirty, which drops any pending dirty state.
        /// </summary>
        public void SyncParameters(dec.DecodingParameters workingParams) {

            this.workingParams = workingParams;

            SyncControls();
            
        }

        /// <summary>
        /// Sets the dependency values from working params
        /// </summary>
        public void SyncControls() {

            // Set before the first assignment because each SetValue below runs its change callback
            // synchronously. With the flag on, the callbacks skip writing back into workingParams
            // and leave IsDirty alone.
            internalUpdate = true;

            // With no working parameters the properties keep their current values, but IsDirty is
            // still cleared below.
            if (this.workingParams != null) {
                StreamAddress = this.workingParams.StreamAddress;
                EnableViewport = this.workingParams.EnableViewport;
                // The viewport rectangle is split into four properties so each can be bound on its
                // own; the viewport callbacks put it back together.
                ViewportLeftSide = this.workingParams.Viewport.Position.X;
                ViewportTopSide = this.workingParams.Viewport.Position.Y;
                ViewportWidth = this.workingParams.Viewport.Size.Width;
                ViewportHeight = this.workingParams.Viewport.Size.Height;
                RenderDelay = this.workingParams.RenderDelay;
                Latency = this.workingParams.Latency;
                MaxLateness = this.workingParams.MaxLateness;
                // Any protocol other than UdpMulticast is shown as UDP unicast. The reverse mapping
                // in OnStreamingProtocolChanged matches this.
                switch (this.workingParams.StreamProtocol) {
                    case open.GarvevikTypes.StreamingProtocol.UdpMulticast:
                        StreamingProtocol = SupportedStreamingProtocols.UdpMulticast;
                        break;
                    case open.GarvevikTypes.StreamingProtocol.UdpUnicast:
                    default:
                        StreamingProtocol = SupportedStreamingProtocols.UdpUnicast;
                        break;
                }
            }

            // Cleared after all copies, since the properties now mirror the working parameters.
            IsDirty = false;

            // Reset so that later edits from the UI are written into workingParams again.
            internalUpdate = false;

            return;
        }


        #region Change Callbacks

        /// <summary>
        /// Runs on every real change of Latency. When the change comes from outside SyncControls,
        /// the new value is stored in the working parameters and the object is marked dirty; the
        /// callbacks below follow the same pattern. Example: a binding moves Latency from 1 to 40,
        /// so workingParams.Latency becomes 40 and IsDirty turns true. Setting 40 again raises no
        /// callback at all.
        /// </summary>
        private static void OnLatencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                uip.workingParams.Latency = (uint)e.NewValue;
                uip.IsDirty = true;
            }
        }

        private static void OnMaxLatenessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                uip.workingParams.MaxLateness = (uint)e.NewValue;
                uip.IsDirty = true;
            }
        }


        private static void OnRenderDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                uip.workingParams.RenderDelay = (uint)e.NewValue;
                uip.IsDirty = true;
            }
        }

        private static void OnEnableViewportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                uip.workingParams.EnableViewport = (bool)e.NewValue;
                uip.IsDirty = true;
            }
        }

        private static void OnViewportLeftSideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                // Reads the whole rectangle, changes only X, and assigns it back through the
                // Viewport setter, so Y, width and height keep their stored values. Example: a
                // viewport at (10, 20) sized 640x480 with left set to 50 becomes (50, 20) sized
                // 640x480.
                open.GarvevikTypes.Rect r = uip.workingParams.Viewport;
                r.Position.X = (int)e.NewValue;
                uip.workingParams.Viewport = r;
                uip.IsDirty = true;
            }
        }

        private static void OnViewportTopSideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                // Same read, change and assign as the left-side callback, changing only Y.
                open.GarvevikTypes.Rect r = uip.workingParams.Viewport;
                r.Position.Y = (int)e.NewValue;
                uip.workingParams.Viewport = r;
                uip.IsDirty = true;
            }
        }


        private static void OnViewportWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                // Same read, change and assign pattern, changing only the width and keeping
                // position and height.
                open.GarvevikTypes.Rect r = uip.workingParams.Viewport;
                r.Size.Width = (uint)e.NewValue;
                uip.workingParams.Viewport = r;
                uip.IsDirty = true;
            }
        }

        private static void OnViewportHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                // Same pattern again, changing only the height.
                open.GarvevikTypes.Rect r = uip.workingParams.Viewport;
                r.Size.Height = (uint)e.NewValue;
                uip.workingParams.Viewport = r;
                uip.IsDirty = true;
            }
        }

        private static void OnStreamingProtocolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
            if (uip.internalUpdate == false) {
                // Any value other than UdpMulticast is stored as UdpUnicast.
                SupportedStreamingProtocols sp = (SupportedStreamingProtocols) e.NewValue;
                switch (sp) {
                    case SupportedStreamingProtocols.UdpMulticast:
                        uip.workingParams.StreamProtocol = open.GarvevikTypes.StreamingProtocol.UdpMulticast;
                        break;
                    case SupportedStreamingProtocols.UdpUnicast:
                    default:
                        uip.workingParams.StreamProtocol = open.GarvevikTypes.StreamingProtocol.UdpUnicast;
                        break;
                }
                uip.IsDirty = true;
            }
        }

        private static void OnStreamAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            UIDecodingParameters uip = d as UIDecodingParameters;
                if (uip.internalUpdate == false) {
                string streamAddress = ((string)e.NewValue);
                // The address is copied as given into the working parameters. This is also the
                // path taken when UIDecoderDetails sets StreamAddress from the manual source or in
                // ResetStreamAddress.
                uip.workingParams.StreamAddress = streamAddress;
                uip.IsDirty = true;
            }
        }

        #endregion

    }

}
