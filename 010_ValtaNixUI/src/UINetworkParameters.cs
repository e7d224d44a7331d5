/*
 * Edits a device's IPv4 network settings through WPF dependency properties backed by one
 * NetworkInfoData working object. SyncControls loads the working object into the properties with
 * internalUpdate raised and records the loaded address. Afterwards each user edit is written back
 * to the working object, marks IsDirty and recomputes IsValid. IsIPAddressInUse pings a candidate
 * address to see whether any host already answers at it.
 */
using System.Net.NetworkInformation;
using System.Windows;
using Matrox.Utilities;
using System.Net;
namespace ValtaNix.UI
{
    class UINetworkParameters : DependencyObject
    {
        static public readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register("IsDirty", typeof(bool), typeof(UINetworkParameters));
        static public readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(UINetworkParameters));
        /// <summary>
        /// UseDhcp and UseStaticIp are set to opposite values by SyncControls, and both callbacks
        /// write the same DhcpState flag.
        /// </summary>
        static public readonly DependencyProperty UseDhcpProperty = DependencyProperty.Register("UseDhcp", typeof(bool), typeof(UINetworkParameters), new PropertyMetadata(true, OnUseDhcpChanged));
        static public readonly DependencyProperty UseStaticIpProperty = DependencyProperty.Register("UseStaticIp", typeof(bool), typeof(UINetworkParameters), new PropertyMetadata(false, OnUseStaticIpChanged));
        static public readonly DependencyProperty IpAddressProperty = DependencyProperty.Register("IpAddress", typeof(string), typeof(UINetworkParameters), new PropertyMetadata(string.Empty, OnIpAddressChanged));
        static public readonly DependencyProperty SubnetMaskProperty = DependencyProperty.Register("SubnetMask", typeof(string), typeof(UINetworkParameters), new PropertyMetadata(string.Empty, OnSubnetMaskChanged));
        static public readonly DependencyProperty GatewayProperty = DependencyProperty.Register("Gateway", typeof(string), typeof(UINetworkParameters), new PropertyMetadata(string.Empty, OnGatewayChanged));
        
        /// <summary>
        /// Changed in place by the callbacks; replaced only through the constructor and
        /// SyncParameters.
        /// </summary>
        private Garvevik.Common.NetworkInfoData workingParams;

        private bool internalUpdate = false;
        /// <summary>
        /// Address as loaded by the last SyncControls, for IsWorkingIPAddressCurrent to compare
        /// against.
        /// </summary>
        private string originalIPAddress;

        public UINetworkParameters(Garvevik.Common.NetworkInfoData workingParams)
        {
            this.workingParams = workingParams;
            SyncControls();
        }

        public bool IsWorkingIPAddressCurrent
        {
            get { return IPAddress == originalIPAddress; }
        }
        
        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public bool UseDhcp
        {
            get { return (bool)GetValue(UseDhcpProperty); }
            set { SetValue(UseDhcpProperty, value); }
        }

        public bool UseStaticIp
        {
            get { return (bool)GetValue(UseStaticIpProperty); }
            set { SetValue(UseStaticIpProperty, value); }
        }

        public string IPAddress
        {
            get { return (string)GetValue(IpAddressProperty); }
            set { SetValue(IpAddressProperty, value); }
        }
        public string SubnetMask
        {
            get { return (string)GetValue(SubnetMaskProperty); }
            set { SetValue(SubnetMaskProperty, value); }
        }

        public string Gateway
        {
            get { return (string)GetValue(GatewayProperty); }
            set { SetValue(GatewayProperty, value); }
        }

        /// <summary>
        /// Returns true only when the address passes IsDecentIPv4Address and a ping gets a Success
        /// reply; a failed check, a timeout or any other reply status returns false.
        /// </summary>
        public bool IsIPAddressInUse(string address)
        {
            bool inUse = false;
            
            if(IPAddressHelper.IsDecentIPv4Address(address))
            {
                Ping ping = new Ping();

                try
                {
                    // Send is synchronous with a 10000 ms timeout, so the calling thread can wait
                    // up to ten seconds; a PingException is swallowed below and leaves inUse
                    // false, while other exception types are not caught.
                    PingReply reply = ping.Send(address, 10000);
                    if (reply.Status == IPStatus.Success)
                    {
                        inUse = true;
                    }
                }
                catch (PingException)
                {
                    // ignore all ping exceptions
                    // most often we are dealing with Source Host Unreachable because the IP Address isn't use
                }
            }

            return inUse;
        }

        public void SyncParameters(Garvevik.Common.NetworkInfoData workingParams)
        {
            this.workingParams = workingParams;
            SyncControls();
        }

        public void SyncControls()
        {
            internalUpdate = true;
            // UseStaticIp is set from the same DhcpState, negated, so the two disagree after every
            // sync.
            UseDhcp = workingParams.DhcpState;
            UseStaticIp = !workingParams.DhcpState;
            IPAddress = workingParams.IPv4Address;
            SubnetMask = workingParams.IPv4NetMask;
            Gateway = workingParams.IPv4Gateway;
            // Recorded from the working object, so IsWorkingIPAddressCurrent is true until the
            // address is edited.
            originalIPAddress = workingParams.IPv4Address;
            // IsValid is not recomputed here; it changes only when a user edit runs UpdateIsValid.
            IsDirty = false;
            internalUpdate = false;
        }

        /// UseDhcp dependency property change callbacks
        private static void OnUseDhcpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UINetworkParameters thisObject = d as UINetworkParameters;
            // Writes are skipped while SyncControls is loading values and whenever no working
            // object is set.
            if (thisObject.internalUpdate == false && thisObject.workingParams != null)
            {
                thisObject.workingParams.DhcpState = (bool)e.NewValue;
                thisObject.IsDirty = true;

              
                UpdateIsValid(thisObject);
            }
        }

        /// UseStaticIp dependency property change callbacks
        private static void OnUseStaticIpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UINetworkParameters thisObject = d as UINetworkParameters;
            if (thisObject.internalUpdate == false && thisObject.workingParams != null)
            {

                // The static-IP choice is stored as the negation of DhcpState; the UseDhcp
                // property itself is not updated here.
                thisObject.workingParams.DhcpState = !((bool)e.NewValue);
                thisObject.IsDirty = true;
           
                UpdateIsValid(thisObject);
            }
        }
        /// IpAddress dependency property change callbacks
        private static void OnIpAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UINetworkParameters thisObject = d as UINetworkParameters;
            if (thisObject.internalUpdate == false && thisObject.workingParams != null)
            {
                // The address is written as typed; validity is judged afterwards and does not
                // block the write.
                thisObject.workingParams.IPv4Address = (string)e.NewValue;
                thisObject.IsDirty = true;
                
                UpdateIsValid(thisObject);
            }
        }
        
        /// SubnetMask dependency property change callbacks
        private static void OnSubnetMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UINetworkParameters thisObject = d as UINetworkParameters;
            if (thisObject.internalUpdate == false && thisObject.workingParams != null)
            {
                thisObject.workingParams.IPv4NetMask = (string)e.NewValue;
                thisObject.IsDirty = true;

                UpdateIsValid(thisObject);
            }
        }

        /// Gateway dependency property change callbacks
        private static void OnGatewayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UINetworkParameters thisObject = d as UINetworkParameters;
            if (thisObject.internalUpdate == false && thisObject.workingParams != null)
            {
                thisObject.workingParams.IPv4Gateway = (string)e.NewValue;
                thisObject.IsDirty = true;

                UpdateIsValid(thisObject);
            }
        }

        /// <summary>
        /// Reads the UseDhcp property rather than DhcpState, so a change made only to UseStaticIp
        /// is judged by whatever UseDhcp still holds. With DHCP off, address, mask and gateway must
        /// each pass IsDecentIPv4Address, and any one failing makes IsValid false.
        /// </summary>
        private static void UpdateIsValid(UINetworkParameters thisObject)
        {
            if (thisObject.UseDhcp)
            {
                //assume the act of selecting dhcp means this is valid
                thisObject.IsValid = true;
            }
            else
            {                
                thisObject.IsValid = IPAddressHelper.IsDecentIPv4Address(thisObject.IPAddress)
                                     && IPAddressHelper.IsDecentIPv4Address(thisObject.SubnetMask)
                                     && IPAddressHelper.IsDecentIPv4Address(thisObject.Gateway);
            }

        }
    }
}
