using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Base of the settings view models: wraps a copy of the core settings, shows the settings all
    /// devices share (name and network) as dependency properties, writes the user's changes into
    /// the core settings and signals them through DeviceSettingsChanged.
    /// </summary>
    internal abstract class UIDeviceSettings : DependencyObject
    {
        public static readonly DependencyProperty FriendlyNameProperty =
            DependencyProperty.Register("FriendlyName", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnFriendlyNameChanged));

        public static readonly DependencyProperty UseStaticIpProperty =
            DependencyProperty.Register("UseStaticIp", typeof(bool), typeof(UIDeviceSettings),
            new PropertyMetadata(false, OnUseStaticIpChanged));

        public static readonly DependencyProperty Ipv4AddressProperty =
            DependencyProperty.Register("Ipv4Address", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnIpv4AddressChanged));

        public static readonly DependencyProperty Ipv4SubnetMaskProperty =
            DependencyProperty.Register("Ipv4SubnetMask", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnIpv4SubnetMaskChanged));

        public static readonly DependencyProperty Ipv4GatewayProperty =
            DependencyProperty.Register("Ipv4Gateway", typeof(string), typeof(UIDeviceSettings),
            new PropertyMetadata(string.Empty, OnIpv4GatewayChanged));

        public static readonly DependencyProperty NetworkLinkConfigurationProperty =
            DependencyProperty.Register("NetworkLinkConfiguration", typeof(NetworkLinkConfiguration), typeof(UIDeviceSettings),
            new PropertyMetadata(NetworkLinkConfiguration.Automatic, OnNetworkLinkConfigurationChanged));

        /// <summary>
        /// While true, change callbacks neither write to the core settings nor signal a change.
        /// </summary>
        private bool internalUpdate;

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
        /// Gets the configuration of the first network adapter, which is the one shown.
        /// </summary>
        protected NetworkConfigData FirstNetworkData
        {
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
            EventHandler<DeviceSettingsEventArgs> handler = DeviceSettingsChanged;
            if (handler != null)
            {
                handler(this, new DeviceSettingsEventArgs(CoreDeviceSettings));
            }
        }

        private void SyncBaseControls()
        {
            internalUpdate = true;
            FriendlyName = CoreDeviceSettings.FriendlyName;
            NetworkConfigData network = FirstNetworkData;
            if (network != null)
            {
                UseStaticIp = !network.UseDhcp;
                Ipv4Address = network.Ipv4Address;
                Ipv4SubnetMask = network.Ipv4NetMask;
                Ipv4Gateway = network.Ipv4Gateway;
                NetworkLinkConfiguration = network.NetworkLinkConfiguration;
            }

            internalUpdate = false;
        }

        private static void OnFriendlyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            if (settings.internalUpdate == false)
            {
                settings.CoreDeviceSettings.FriendlyName = (string)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }

        private static void OnUseStaticIpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settings = d as UIDeviceSettings;
            if (settings.internalUpdate == false && settings.FirstNetworkData != null)
            {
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
                settings.FirstNetworkData.NetworkLinkConfiguration = (NetworkLinkConfiguration)e.NewValue;
                settings.SignalSettingsChangedEvent();
            }
        }
    }
}
