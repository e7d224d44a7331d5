/*
 * Shows a device's core settings as WPF dependency properties for binding and writes the user's
 * edits back into the same settings object. The constructor stores the settings and calls
 * SyncBaseControls, which copies the core values into the properties while internalUpdate is set,
 * so their change callbacks stay silent. After that, each change a user makes runs a static
 * callback. The callback writes the new value into CoreDeviceSettings, with network values going
 * to the first adapter and output values to VideoOut, and then raises DeviceSettingsChanged. The
 * core object is changed in place, so anything holding the same reference sees every edit at once.
 * Derived classes extend SyncControls to resync their own properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Base of the settings view models: wraps a copy of the core settings, shows the settings all
    /// devices share (name, network, video output and HDMI audio) as dependency properties, writes
    /// the user's changes into the core settings and signals them through DeviceSettingsChanged.
    /// </summary>
    internal abstract class UIDeviceSettings : DependencyObject
    {
        /// <summary>
        /// Defaults to an empty string. Its callback writes the name straight into
        /// CoreDeviceSettings.FriendlyName, so no first adapter is needed.
        /// </summary>
        public static readonly DependencyProperty FriendlyNameProperty =
            DependencyProperty.Register("FriendlyName", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnFriendlyNameChanged));

        /// <summary>
        /// True means a static address: the callback stores the inverse in UseDhcp.
        /// </summary>
        public static readonly DependencyProperty UseStaticIpProperty =
            DependencyProperty.Register("UseStaticIp", typeof(bool), typeof(UIDeviceSettings),
            new PropertyMetadata(false, OnUseStaticIpChanged));

        /// <summary>
        /// The three IPv4 text properties default to empty strings and are passed through as typed,
        /// with no parsing here. Their callbacks do nothing while the device has no network
        /// adapter.
        /// </summary>
        public static readonly DependencyProperty Ipv4AddressProperty =
            DependencyProperty.Register("Ipv4Address", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnIpv4AddressChanged));

        public static readonly DependencyProperty Ipv4SubnetMaskProperty =
            DependencyProperty.Register("Ipv4SubnetMask", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnIpv4SubnetMaskChanged));

        public static readonly DependencyProperty Ipv4GatewayProperty =
            DependencyProperty.Register("Ipv4Gateway", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnIpv4GatewayChanged));

        /// <summary>
        /// Defaults to Automatic until SyncBaseControls copies the adapter's value in, which
        /// happens only when an adapter exists.
        /// </summary>
        public static readonly DependencyProperty NetworkLinkConfigurationProperty =
            DependencyProperty.Register("NetworkLinkConfiguration", typeof(NetworkLinkConfiguration), typeof(UIDeviceSettings),
            new PropertyMetadata(NetworkLinkConfiguration.Automatic, OnNetworkLinkConfigurationChanged));

        /// <summary>
        /// Every output property and HdmiAudioMute share OnVideoOutChanged. That callback rebuilds
        /// the whole output block from the current values of all these editors, not only the one
        /// that changed. For example, moving the brightness slider also rewrites ModeOrigin,
        /// VideoParameters, Scaling and the other procamps from what the editors show.
        /// </summary>
        public static readonly DependencyProperty VideoOutForceModeProperty =
            DependencyProperty.Register("VideoOutForceMode", typeof(bool), typeof(UIDeviceSettings),
            new PropertyMetadata(false, OnVideoOutChanged));

        /// <summary>
        /// Defaults to null, so no mode is selected until SyncBaseControls copies
        /// VideoOut.VideoParameters in.
        /// </summary>
        public static readonly DependencyProperty VideoOutModeProperty =
            DependencyProperty.Register("VideoOutMode", typeof(VideoParameters), typeof(UIDeviceSettings),
            new PropertyMetadata(null, OnVideoOutChanged));

        public static readonly DependencyProperty VideoOutScalingProperty =
            DependencyProperty.Register("VideoOutScaling", typeof(DisplayScaling), typeof(UIDeviceSettings),
            new PropertyMetadata(DisplayScaling.Center, OnVideoOutChanged));

        public static readonly DependencyProperty VideoOutBrightnessProperty =
            DependencyProperty.Register("VideoOutBrightness", typeof(int), typeof(UIDeviceSettings),
            new PropertyMetadata(0, OnVideoOutChanged));

        public static readonly DependencyProperty VideoOutContrastProperty =
            DependencyProperty.Register("VideoOutContrast", typeof(int), typeof(UIDeviceSettings),
            new PropertyMetadata(0, OnVideoOutChanged));

        public static readonly DependencyProperty VideoOutHueProperty =
            DependencyProperty.Register("VideoOutHue", typeof(int), typeof(UIDeviceSettings),
            new PropertyMetadata(0, OnVideoOutChanged));

        public static readonly DependencyProperty VideoOutSaturationProperty =
            DependencyProperty.Register("VideoOutSaturation", typeof(int), typeof(UIDeviceSettings),
            new PropertyMetadata(0, OnVideoOutChanged));

        /// <summary>
        /// This property shares the video output callback. Muting therefore sets HdmiAudioOut to
        /// the inverse of the mute flag and also rewrites the video output block.
        /// </summary>
        public static readonly DependencyProperty HdmiAudioMuteProperty =
            DependencyProperty.Register("HdmiAudioMute", typeof(bool), typeof(UIDeviceSettings),
            new PropertyMetadata(false, OnVideoOutChanged));

        /// <summary>
        /// While true, change callbacks neither write to the core settings nor signal a change.
        /// </summary>
        private bool internalUpdate;

        /// <summary>
        /// The three assignments must come before SyncBaseControls, because it reads
        /// CoreDeviceSettings and the virtual VideoOut. An override of VideoOut runs here before
        /// the derived constructor body, so it can only rely on state that already exists, such as
        /// CoreDeviceSettings.
        /// </summary>
        protected UIDeviceSettings(UIDevice uiDevice, DeviceSettingsData settings, List<DisplayOutputPort> outputPorts)
        {
            UIDevice = uiDevice;
            CoreDeviceSettings = settings;
            OutputPorts = outputPorts;
            SyncBaseControls();
        }

        /// <summary>
        /// Raised with the core settings after the user changed one of them.
        /// </summary>
        public event EventHandler<DeviceSettingsEventArgs> DeviceSettingsChanged;

        public UIDevice UIDevice { get; private set; }

        /// <summary>
        /// Assigning a new settings object does not refresh the properties; SyncControls has to be
        /// called to copy its values in.
        /// </summary>
        public DeviceSettingsData CoreDeviceSettings { get; set; }

        /// <summary>
        /// Gets the display outputs the device offers.
        /// </summary>
        public List<DisplayOutputPort> OutputPorts { get; private set; }

        /// <summary>
        /// Gets or sets whether the older RS232 block of the settings is used (encoders whose newer
        /// RS232 settings block has an undefined mode).
        /// </summary>
        public bool UseLegacyRS232Settings { get; set; }

        public string FriendlyName
        {
            get { return (string)GetValue(FriendlyNameProperty); }
            set { SetValue(FriendlyNameProperty, value); }
        }

        public bool UseStaticIp
        {
            get { return (bool)GetValue(UseStaticIpProperty); }
            set { SetValue(UseStaticIpProperty, value); }
        }

        public string Ipv4Address
        {
            get { return (string)GetValue(Ipv4AddressProperty); }
            set { SetValue(Ipv4AddressProperty, value); }
        }

        public string Ipv4SubnetMask
        {
            get { return (string)GetValue(Ipv4SubnetMaskProperty); }
            set { SetValue(Ipv4SubnetMaskProperty, value); }
        }

        public string Ipv4Gateway
        {
            get { return (string)GetValue(Ipv4GatewayProperty); }
            set { SetValue(Ipv4GatewayProperty, value); }
        }

        public NetworkLinkConfiguration NetworkLinkConfiguration
        {
            get { return (NetworkLinkConfiguration)GetValue(NetworkLinkConfigurationProperty); }
            set { SetValue(NetworkLinkConfigurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the output uses the chosen video mode instead of the attached
        /// monitor's preferred mode.
        /// </summary>
        public bool VideoOutForceMode
        {
            get { return (bool)GetValue(VideoOutForceModeProperty); }
            set { SetValue(VideoOutForceModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the output's video mode, one of IDeviceController.FixedVideoParametersCollection.
        /// </summary>
        public VideoParameters VideoOutMode
        {
            get { return (VideoParameters)GetValue(VideoOutModeProperty); }
            set { SetValue(VideoOutModeProperty, value); }
        }

        public DisplayScaling VideoOutScaling
        {
            get { return (DisplayScaling)GetValue(VideoOutScalingProperty); }
            set { SetValue(VideoOutScalingProperty, value); }
        }

        public int VideoOutBrightness
        {
            get { return (int)GetValue(VideoOutBrightnessProperty); }
            set { SetValue(VideoOutBrightnessProperty, value); }
        }

        public int VideoOutContrast
        {
            get { return (int)GetValue(VideoOutContrastProperty); }
            set { SetValue(VideoOutContrastProperty, value); }
        }

        public int VideoOutHue
        {
            get { return (int)GetValue(VideoOutHueProperty); }
            set { SetValue(VideoOutHueProperty, value); }
        }

        public int VideoOutSaturation
        {
            get { return (int)GetValue(VideoOutSaturationProperty); }
            set { SetValue(VideoOutSaturationProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the HDMI audio output is off (the inverse of HdmiAudioOut).
        /// </summary>
        public bool HdmiAudioMute
        {
            get { return (bool)GetValue(HdmiAudioMuteProperty); }
            set { SetValue(HdmiAudioMuteProperty, value); }
        }

        /// <summary>
        /// Gets the video output the output editors show: the HDMI display; a decoder's own video
        /// output for decoders.
        /// </summary>
        protected virtual VideoOutData VideoOut
        {
            get { return CoreDeviceSettings.HdmiDisplay; }
        }

        /// <summary>
        /// Gets the configuration of the first network adapter, which is the one shown.
        /// </summary>
        protected NetworkConfigData FirstNetworkData
        {
            // Returns null when the device has no network adapter. Otherwise it returns the first
            // value in the dictionary's enumeration order. The value is looked up again on every
            // access, so the callbacks always reach the adapter in the current CoreDeviceSettings.
            get { return CoreDeviceSettings.AllNetworkData.Values.FirstOrDefault(); }
        }

        /// <summary>
        /// Shows the current core settings in the properties.
        /// </summary>
        public virtual void SyncControls()
        {
            SyncBaseControls();
        }

        /// <summary>
        /// Raises DeviceSettingsChanged with the core settings.
        /// </summary>
        public void SignalSettingsChangedEvent()
        {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot leave a null to invoke.
            EventHandler<DeviceSettingsEventArgs> handler = DeviceSettingsChanged;
            if (handler != null)
            {
                // The event arguments carry the same settings object the properties edit, not a
                // snapshot of it.
                handler(this, new DeviceSettingsEventArgs(CoreDeviceSettings));
            }
        }

        private void SyncBaseControls()
        {
            // Each assignment below fires its property's change callback, because WPF calls the
            // callback whenever the value actually changes. Without this flag, a sync would write
            // the values back and raise DeviceSettingsChanged once for every property that
            // differed.
            internalUpdate = true;
            FriendlyName = CoreDeviceSettings.FriendlyName;
            NetworkConfigData network = FirstNetworkData;
            // When there is no adapter, the network properties keep their previous or default
            // values.
            if (network != null)
            {
                UseStaticIp = !network.UseDhcp;
                Ipv4Address = network.Ipv4Address;
                Ipv4SubnetMask = network.Ipv4NetMask;
                Ipv4Gateway = network.Ipv4Gateway;
                NetworkLinkConfiguration = network.NetworkLinkConfiguration;
            }

            // Only the UseVideoParameters origin shows as forced; any other origin shows as not
            // forced.
            VideoOutForceMode = VideoOut.ModeOrigin == DisplayModeOrigin.UseVideoParameters;
            VideoOutMode = VideoOut.VideoParameters;
            VideoOutScaling = VideoOut.Scaling;
            VideoOutBrightness = VideoOut.Procamps.Brightness;
            VideoOutContrast = VideoOut.Procamps.Contrast;
            VideoOutHue = VideoOut.Procamps.Hue;
            VideoOutSaturation = VideoOut.Procamps.Saturation;
            // The property holds the inverse of the core flag: HdmiAudioOut true shows as unmuted.
            HdmiAudioMute = !CoreDeviceSettings.HdmiAudioOut;

            internalUpdate = false;
        }

        private static void OnFriendlyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            // A user change reaches here with the flag cleared. The name is stored and one change
            // event is raised.
            if (settings.internalUpdate == false)
            {
                settings.CoreDeviceSettings.FriendlyName = (string)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnUseStaticIpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            // When the device has no adapter, the property keeps what the user set, but nothing is
            // written or signalled.
            if (settings.internalUpdate == false && settings.FirstNetworkData != null)
            {
                // Example: the user ticks static IP, NewValue is true, and UseDhcp becomes false.
                settings.FirstNetworkData.UseDhcp = !(bool)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnIpv4AddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            if (settings.internalUpdate == false && settings.FirstNetworkData != null)
            {
                settings.FirstNetworkData.Ipv4Address = (string)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnIpv4SubnetMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            if (settings.internalUpdate == false && settings.FirstNetworkData != null)
            {
                settings.FirstNetworkData.Ipv4NetMask = (string)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnIpv4GatewayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            if (settings.internalUpdate == false && settings.FirstNetworkData != null)
            {
                settings.FirstNetworkData.Ipv4Gateway = (string)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnNetworkLinkConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            if (settings.internalUpdate == false && settings.FirstNetworkData != null)
            {
                // The enum value is stored as is, with no check against what the adapter supports.
                settings.FirstNetworkData.NetworkLinkConfiguration = (NetworkLinkConfiguration)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Writes every output editor into the core settings when one of them changes.
        /// </summary>
        private static void OnVideoOutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            if (settings.internalUpdate == false)
            {
                // The block is reached through the virtual VideoOut, so the writes land in
                // whichever output block the derived class returns. That block is mutated in
                // place.
                VideoOutData videoOut = settings.VideoOut;
                // Example: unticking force mode writes UseAttachedMonitorPreferredMode, and the
                // chosen VideoOutMode is still stored below.
                videoOut.ModeOrigin = settings.VideoOutForceMode ? DisplayModeOrigin.UseVideoParameters : DisplayModeOrigin.UseAttachedMonitorPreferredMode;
                videoOut.VideoParameters = settings.VideoOutMode;
                videoOut.Scaling = settings.VideoOutScaling;
                videoOut.Procamps.Brightness = settings.VideoOutBrightness;
                videoOut.Procamps.Contrast = settings.VideoOutContrast;
                videoOut.Procamps.Hue = settings.VideoOutHue;
                videoOut.Procamps.Saturation = settings.VideoOutSaturation;
                // The audio flag is written here because HdmiAudioMute is registered with this
                // callback.
                settings.CoreDeviceSettings.HdmiAudioOut = !settings.HdmiAudioMute;
                // A single property change raises exactly one event, after the whole block has
                // been written.
                settings.SignalSettingsChangedEvent();
            }
        }
    }
}
