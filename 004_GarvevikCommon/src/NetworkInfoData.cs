using System;

namespace Garvevik.Common
{
	/// <summary>
	/// NetworkInfoData - Class to hold network settings of a network item in 
	/// internal base format.
	/// </summary>
	[Serializable]
	public class NetworkInfoData
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public NetworkInfoData()
		{
			// Initiate default values.
			isDirty = false;
			// Fields are set directly rather than through the properties, so a default-built
			// object starts with IsDirty false.
			adapterName = string.Empty;
			dnsName = string.Empty;
			macAddress = string.Empty;
			dhcpState = true;

			ipv4Address = string.Empty;
			ipv4BroadcastAddress = string.Empty;
			ipv4Gateway = string.Empty;
			ipv4NetMask = string.Empty;
			ipv4Metric = 0;

			ipv6Address = string.Empty;
			ipv6NetMask = string.Empty;
			ipv6Gateway = string.Empty;
		}

		/// <summary>
		///  Constructor
		/// </summary>
		public NetworkInfoData(string adapterName,
							   string dnsName,
							   string ipv4Address,
							   string ipv4NetMask,
							   string ipv4Gateway,
							   int ipv4Metric)
		{
			// Each property setter below marks the object dirty, so IsDirty is cleared last and a
			// new object starts clean. Settings not passed keep their declared defaults: empty
			// strings, DHCP on, metric 0.
			this.AdapterName = adapterName;
			this.DnsName = dnsName;
			this.IPv4Address = ipv4Address;
			this.IPv4NetMask = ipv4NetMask;
			this.IPv4Gateway = ipv4Gateway;
			this.IPv4Metric = ipv4Metric;
			this.IsDirty = false;
		}


		#region Properties
		/// <summary>
		/// AdapterName
		/// </summary>
		public string AdapterName
		{
			get { return adapterName; }
			set
			{
				adapterName = value;
				// Every setter marks the object dirty, even when the new value equals the old one.
				isDirty = true;
			}
		}

		/// <summary>
		/// DNS Name
		/// </summary>
		public string DnsName
		{
			get { return dnsName; }
			set
			{
				dnsName = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// MAC Address 
		/// </summary>
		public string MacAddress
		{
			get { return macAddress; }
			set
			{
				macAddress = value;
				isDirty = true;
			}
		}
		
		/// <summary>
		/// DHCP State
		/// </summary>
		public bool DhcpState
		{
			get { return dhcpState; }
			set
			{
				dhcpState = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IPv4 Address
		/// </summary>
		public string IPv4Address
		{
			get { return ipv4Address; }
			set
			{
				ipv4Address = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// Ipv4 Broadcast Address
		/// </summary>
		public string IPv4BroadcastAddress
		{
			get { return ipv4BroadcastAddress; }
			set
			{
				ipv4BroadcastAddress = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IPv4 Gateway
		/// </summary>
		public string IPv4Gateway
		{
			get { return ipv4Gateway; }
			set
			{
				ipv4Gateway = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IPv4 Network Mask
		/// </summary>
		public string IPv4NetMask
		{
			get { return ipv4NetMask; }
			set
			{
				ipv4NetMask = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IPv4 Metric
		/// </summary>
		public int IPv4Metric
		{
			get { return ipv4Metric; }
			set
			{
				ipv4Metric = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IPv6 Address
		/// </summary>
		public string IPv6Address
		{
			get { return ipv6Address; }
			set
			{
				ipv6Address = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IPv6 NetMask
		/// </summary>
		public string IPv6NetMask
		{
			get { return ipv6NetMask; }
			set
			{
				ipv6NetMask = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IPv6 Gateway
		/// </summary>
		public string IPv6Gateway
		{
			get { return ipv6Gateway; }
			set
			{
				ipv6Gateway = value;
				isDirty = true;
			}
		}

		/// <summary>
		/// IsDirty
		/// </summary>
		public bool IsDirty
		{
			get { return isDirty; }
			// Assigning IsDirty is the only way to clear the flag; every other setter only ever
			// sets it.
			set { isDirty = value; }
		}
		#endregion

		#region Private Members
		/// <summary>
		/// isDirty
		/// </summary>
		private bool isDirty = false;

		/// <summary>
		/// adapterName
		/// </summary>
		private string adapterName = string.Empty;

		/// <summary>
		/// dnsName
		/// </summary>
		private string dnsName = string.Empty;

		/// <summary>
		/// macAddress
		/// </summary>
		private string macAddress = string.Empty;

		/// <summary>
		/// dhcpState
		/// </summary>
		private bool dhcpState = true;

		/// <summary>
		/// ipv4Address
		/// </summary>
		private string ipv4Address = string.Empty;

		/// <summary>
		/// ipv4BroadcastAddress
		/// </summary>
		private string ipv4BroadcastAddress = string.Empty;

		/// <summary>
		/// ipv4Gateway
		/// </summary>
		private string ipv4Gateway = string.Empty;

		/// <summary>
		/// ipv4NetMask
		/// </summary>
		private string ipv4NetMask = string.Empty;

		/// <summary>
		/// ipv4Metric
		/// </summary>
		private int ipv4Metric = 0;

		/// <summary>
		/// ipv6Address
		/// </summary>
		private string ipv6Address = string.Empty;

		/// <summary>
		/// ipv6NetMask
		/// </summary>
		private string ipv6NetMask = string.Empty;

		/// <summary>
		/// ipv6Gateway
		/// </summary>
		private string ipv6Gateway = string.Empty;
		#endregion

		/// <summary>
		/// Casting to object compares references and keeps this operator from calling itself. Two
		/// nulls are equal; one null against a non-null is unequal.
		/// </summary>
		public static bool operator ==(NetworkInfoData value1, NetworkInfoData value2)
		{
			if(((object)value1 == null) || ((object)value2 == null))
			{
				return((object)value1 == (object)value2);
			}

			return(value1.Equals(value2));
		}

		public static bool operator !=(NetworkInfoData value1, NetworkInfoData value2)
		{
			return !(value1 == value2);
		}

		/// <summary>
		/// Compares every setting but not IsDirty, so two objects that differ only in their dirty
		/// state are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			NetworkInfoData networkInfo = obj as NetworkInfoData;

			return((networkInfo != null) &&
				   (adapterName == networkInfo.adapterName) &&
				   (dnsName == networkInfo.dnsName) &&
				   (macAddress == networkInfo.macAddress) &&
				   (dhcpState == networkInfo.dhcpState) &&
				   (ipv4Address == networkInfo.ipv4Address) &&
				   (ipv4BroadcastAddress == networkInfo.ipv4BroadcastAddress) &&
				   (ipv4Gateway == networkInfo.ipv4Gateway) &&
				   (ipv4NetMask == networkInfo.ipv4NetMask) &&
				   (ipv4Metric == networkInfo.ipv4Metric) &&
				   (ipv6Address == networkInfo.ipv6Address) &&
				   (ipv6NetMask == networkInfo.ipv6NetMask) &&
				   (ipv6Gateway == networkInfo.ipv6Gateway));
		}

		/// <summary>
		/// Combines the same fields Equals compares, so equal objects give equal hashes. Each
		/// string field must be non-null here, since GetHashCode is called on it.
		/// </summary>
		public override int GetHashCode()
		{
			return(adapterName.GetHashCode()      ^
				   dnsName.GetHashCode()          ^
				   macAddress.GetHashCode()       ^
				   dhcpState.GetHashCode()        ^
				   ipv4Address.GetHashCode()      ^
				   ipv4BroadcastAddress.GetHashCode() ^
				   ipv4Gateway.GetHashCode()      ^
				   ipv4NetMask.GetHashCode()      ^
				   ipv4Metric.GetHashCode()       ^
				   ipv6Address.GetHashCode()      ^
				   ipv6NetMask.GetHashCode()      ^
				   ipv6Gateway.GetHashCode());
		}
	}
}
