// Stand-in for UPNPLib's UPnPDeviceFinder (Windows UPnP COM API, upnp.dll). Instead of SSDP multicast, an
// asynchronous find reads the UPnP description document http://<address>:80/description.xml of each address
// that the UpnpDeviceAddresses application setting lists (separated by spaces, commas or semicolons), every
// two seconds. A device whose document answers with the searched device type is reported found; a found
// device whose document stops answering is reported removed.
namespace UPNPLib
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Linq;
	using System.Net;
	using System.Threading;
	using System.Xml.Linq;

	/// <summary>
	/// Finds UPnP devices of a type and reports them to a callback.
	/// </summary>
	public class UPnPDeviceFinder
	{
		/// <summary>
		/// Name of the application setting that lists the addresses to search.
		/// </summary>
		public const string AddressesSettingName = "UpnpDeviceAddresses";

		private const int PollInterval = 2000; // ms
		private const int RequestTimeout = 1500; // ms

		private readonly object syncLock = new object();
		private readonly Dictionary<int, Search> searches = new Dictionary<int, Search>();
		private int lastSearchId;

		public int CreateAsyncFind(string bstrTypeURI, int dwFlags, object punkDeviceFinderCallback)
		{
			lock (this.syncLock)
			{
				int id = ++this.lastSearchId;
				this.searches.Add(id, new Search(id, bstrTypeURI, (IUPnPDeviceFinderCallback)punkDeviceFinderCallback));
				return id;
			}
		}

		public void StartAsyncFind(int lFindData)
		{
			lock (this.syncLock)
			{
				this.searches[lFindData].Start();
			}
		}

		public void CancelAsyncFind(int lFindData)
		{
			lock (this.syncLock)
			{
				Search search;
				if (this.searches.TryGetValue(lFindData, out search))
				{
					search.Stop();
					this.searches.Remove(lFindData);
				}
			}
		}

		private static IEnumerable<string> ConfiguredAddresses()
		{
			string setting = ConfigurationManager.AppSettings[AddressesSettingName] ?? string.Empty;
			return setting.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Reads one description document; null when it does not answer or is no device description.
		/// </summary>
		private static UPnPDevice ReadDevice(string documentUrl)
		{
			try
			{
				var request = (HttpWebRequest)WebRequest.Create(documentUrl);
				request.Timeout = RequestTimeout;
				request.ReadWriteTimeout = RequestTimeout;
				using (WebResponse response = request.GetResponse())
				{
					XElement device = XDocument.Load(response.GetResponseStream()).Descendants()
						.FirstOrDefault(e => e.Name.LocalName == "device");
					if (device == null)
					{
						return null;
					}

					Func<string, string> field = name => device.Elements()
						.Where(e => e.Name.LocalName == name).Select(e => e.Value.Trim()).FirstOrDefault();
					return new UPnPDevice(documentUrl, field("UDN"), field("modelName") ?? string.Empty, field("deviceType"));
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		private sealed class Search
		{
			private readonly int id;
			private readonly string typeUri;
			private readonly IUPnPDeviceFinderCallback callback;
			private readonly Dictionary<string, string> udnByDocumentUrl = new Dictionary<string, string>();
			private readonly object syncLock = new object();
			private Timer timer;
			private bool searchCompleted;

			public Search(int id, string typeUri, IUPnPDeviceFinderCallback callback)
			{
				this.id = id;
				this.typeUri = typeUri;
				this.callback = callback;
			}

			public void Start()
			{
				lock (this.syncLock)
				{
					if (this.timer == null)
					{
						this.timer = new Timer(this.Poll, null, 0, Timeout.Infinite);
					}
				}
			}

			public void Stop()
			{
				lock (this.syncLock)
				{
					if (this.timer != null)
					{
						this.timer.Dispose();
						this.timer = null;
					}
				}
			}

			private void Poll(object state)
			{
				foreach (string address in ConfiguredAddresses())
				{
					string documentUrl = "http://" + address + ":80/description.xml";
					UPnPDevice device = ReadDevice(documentUrl);
					bool matches = device != null && !string.IsNullOrEmpty(device.UniqueDeviceName) &&
						string.Equals(device.Type, this.typeUri, StringComparison.OrdinalIgnoreCase);

					lock (this.syncLock)
					{
						if (this.timer == null)
						{
							return;
						}

						string knownUdn;
						bool known = this.udnByDocumentUrl.TryGetValue(documentUrl, out knownUdn);
						if (known && (!matches || knownUdn != device.UniqueDeviceName))
						{
							this.udnByDocumentUrl.Remove(documentUrl);
							this.callback.DeviceRemoved(this.id, knownUdn);
							known = false;
						}

						if (matches && !known)
						{
							this.udnByDocumentUrl.Add(documentUrl, device.UniqueDeviceName);
							this.callback.DeviceAdded(this.id, device);
						}
					}
				}

				lock (this.syncLock)
				{
					if (this.timer == null)
					{
						return;
					}

					if (!this.searchCompleted)
					{
						this.searchCompleted = true;
						this.callback.SearchComplete(this.id);
					}

					this.timer.Change(PollInterval, Timeout.Infinite);
				}
			}
		}
	}
}
