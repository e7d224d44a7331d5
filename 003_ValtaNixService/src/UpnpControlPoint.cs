using System;
using System.Linq;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using Matrox.Utilities;


namespace ValtaNix.Service
{
    /// <summary>
    /// Class definition of a UPnP control point.
    /// </summary>
    /// 
    public class UpnpControlPoint 
    {
        #region MemberVariables

        /// <summary>
        /// Static UPnP logger instance to manage class debug traces.
        /// </summary>
        private static readonly log4net.ILog Log =
           log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Callback event for a newly found UPnP device.
        /// </summary>
        public event WaitCallback DeviceFound;


        /// <summary>
        /// Callback event when a UPnP device is lost.
        /// </summary>
        public event WaitCallback DeviceLost;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public UpnpControlPoint()
        {
        }

        /// <summary>
        /// Start to search for devices
        /// </summary>
        public void Start()
        {
            // The native start call runs on its own thread so that Start returns at once; the
            // callbacks arrive from that native loop.
            Thread searchThread = new Thread(StartUpnpControlPoint);
            searchThread.Start();
        }

        /// <summary>
        /// Stop the search for UPnP devices.
        /// </summary>
        public void Stop()
        {
            // Stops the loop begun by Start; the search thread itself is not joined here.
            NativeMethods.StopUpnpControlPoint();
        }

        /// <summary>
        /// Search for a UPnP device from a specific address.
        /// </summary>
        /// <param name="address"></param>
        public void UnicastSearch(IPAddress address)
        {
            // Only IPv4 addresses are passed on; null or IPv6 input is ignored without error.
            if (address != null && address.AddressFamily == AddressFamily.InterNetwork)
            {
                NativeMethods.UnicastSearch(address.ToString());
            }
        }

        /// <summary>
        /// Log and send a new UPnP device.
        /// </summary>
        /// <param name="infos">UPnP device informations.</param>
        private void UpnpDeviceFound(ref NativeMethods.UpnpDeviceInfos infos)
        {
            Log.InfoFormat("[Discovery] found device {0} named \"{1}\" at {2}.", infos.UDN, infos.FriendlyName, infos.LocationURL);
            if (DeviceFound != null)
            {
                // The ref argument cannot be captured by the queued work item, so the struct is
                // copied into a local and boxed as the callback state.
                NativeMethods.UpnpDeviceInfos deviceInfos = infos;
                // Handlers run on the thread pool so that slow subscribers do not hold up the
                // native discovery callback.
                ThreadPool.QueueUserWorkItem(DeviceFound, deviceInfos);
            }
        }

        /// <summary>
        /// Log and remove a lost UPnP device.
        /// </summary>
        /// <param name="infos">UPnP device informations.</param>
        private void UpnpDeviceLost(ref NativeMethods.UpnpDeviceInfos infos)
        {
            Log.Info("[Discovery] lost device " + infos.UDN);
            // LocationURL must be an absolute URI whose host is a literal IP address, or Uri or
            // IPAddress.Parse throws inside the native callback.
            Uri urlInfo = new Uri((string)infos.LocationURL);
            IPAddress uriHostAddress = IPAddress.Parse(urlInfo.Host);
            bool removeDevice = IPAddressHelper.IsInSameSubnet(uriHostAddress, IPAddress.Parse((string)infos.InterfaceToHost));
            if (DeviceLost != null)
            {
                // Copied for the same reason as in UpnpDeviceFound: a ref parameter cannot be
                // boxed into the work item directly.
                NativeMethods.UpnpDeviceInfos deviceInfos = infos;
                ThreadPool.QueueUserWorkItem(DeviceLost, deviceInfos);
            }
        }

        /// <summary>
        /// Starts the UPnP device search.
        /// </summary>
        /// <param name="obj">Not used at the moment.</param>
        private void StartUpnpControlPoint(object obj)
        {
            // Blocks this thread for as long as the native control point runs, delivering found
            // and lost devices to the two handlers.
            NativeMethods.StartUpnpControlPoint(UpnpDeviceFound, UpnpDeviceLost);
        }       
    }
    
}
