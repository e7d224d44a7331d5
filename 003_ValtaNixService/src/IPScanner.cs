using System;
using System.Collections.Generic;
using Matrox.Utilities;

namespace ValtaNix.Service
{
   /// <summary>
   /// This class describe the scanner that scans IP addresses looking for UPnP devices.
   /// </summary>
    public class IPScanner : Scanner
    {
        #region MemberVariables

        /// <summary>
        /// Member to hold a device pinger object.
        /// </summary>
        private IDevicePinger pinger;
        #endregion

        #region Properties
        
        /// <summary>
        /// Member variable to get or set the ip addresses range to scan.
        /// </summary>
        public IPAddressRanges Ranges { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of the IPScanner class.
        /// </summary>
        /// <param name="pinger">Device pinger object.</param>
        /// <param name="ranges">List of ranges to be used in the pinging.</param>
        /// <param name="interval">Interval between each ping.</param>
        public IPScanner(IDevicePinger pinger, IPAddressRanges ranges, TimeSpan interval)
            : base(interval)
        {
            // A zero interval counts as uninitialized, as in DnsScanner.
            if ((pinger == null) ||(ranges == null)|| (interval.Equals(new TimeSpan())))
            {
                throw new ArgumentException("Cannot initialize a IpScanner object instance with uninitialized parameters");
            }
            this.pinger = pinger;
            Ranges = ranges;
        }
        #endregion

        #region ProtectedMethods

        /// <summary>
        /// This method is called when the timer elapsed event is fired.
        /// </summary>
        protected override void TimerElapsedCallback()
        {
            // Every tick rebuilds the full address list from Ranges and passes it to the pinger.
            pinger.PingUpnpDevices(Ranges.AddressList);
            // Signalled after each full pass, so waiters can tell that one scan has finished.
            ScanningDoneEvent.Set();
        }
        #endregion
    }
}
