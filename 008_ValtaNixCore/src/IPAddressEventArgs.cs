using System;
using System.Net.NetworkInformation;
using System.Net;

namespace ValtaNix.Core
{        
    // Provides the IP address of the device an event refers to
    [Serializable]
    public class IPAddressEventArgs : EventArgs
    {
        /// <summary>
        /// Stored as given, null included; serializable so it crosses the IPC channel.
        /// </summary>
        public IPAddressEventArgs(IPAddress address)
        {
            Address = address;
        }

        public IPAddress Address { get; private set; }
    }
}
