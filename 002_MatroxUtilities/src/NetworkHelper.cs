using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Matrox.Utilities
{
    /// <summary>
    /// Network queries on the local machine.
    /// </summary>
    public static class NetworkHelper
    {
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(uint destinationIP, uint sourceIP, byte[] macAddress, ref int macAddressLength);

        /// <summary>
        /// Gets the MAC address of a host on the local network through ARP, as "00-11-22-33-44-55".
        /// </summary>
        /// <returns>The address, or null when it cannot be resolved.</returns>
        public static string GetMacAddress(IPAddress address)
        {
            if (address == null || address.AddressFamily != AddressFamily.InterNetwork)
            {
                return null;
            }

            try
            {
                byte[] mac = new byte[6];
                int length = mac.Length;
                if (SendARP(BitConverter.ToUInt32(address.GetAddressBytes(), 0), 0, mac, ref length) != 0)
                {
                    return null;
                }
                return BitConverter.ToString(mac, 0, length);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Measures how long the name server takes to resolve this machine's name.
        /// </summary>
        /// <param name="responseTime">The time the lookup took, failed or not.</param>
        /// <returns>Whether the lookup succeeded.</returns>
        public static bool ProfileDnsResponse(out TimeSpan responseTime)
        {
            Stopwatch watch = Stopwatch.StartNew();
            bool resolved;
            try
            {
                Dns.GetHostEntry(Dns.GetHostName());
                resolved = true;
            }
            catch (SocketException)
            {
                resolved = false;
            }
            responseTime = watch.Elapsed;
            return resolved;
        }
    }
}
