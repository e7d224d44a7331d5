using System.Xml;
using System.Reflection;
using System.IO;
using System.Collections.Generic;

namespace Matrox.Utilities.Device
{
	/// <summary>
	/// This static class contains device static info.
	/// </summary>
	public static class DeviceStaticInfoSource
	{
		private static string serialNumber;
		private static string firmwareRevision;
		private static string deviceType;
		private static string deviceSku;
		private static string pcbRevision;
		private static string chipRevision;
		
		static DeviceStaticInfoSource()
		{
			// device.xml is looked up next to this assembly, not in the working directory.
			string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			path = Path.Combine(path, "device.xml");
			FileInfo file = new FileInfo(path);
			if (!file.Exists)
			{
				// With no file, every property stays null.
				return; // no settings available
			}
			
			Dictionary<string, string> settings = new Dictionary<string, string>();
			string lastElementName = string.Empty;
			string lastValue;
		
			using (XmlTextReader reader = new XmlTextReader(path))
			{
				reader.XmlResolver = null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
					case XmlNodeType.Element: // start tag
						// Only the innermost element name is used, so equal names at different
						// depths share one key.
						lastElementName = reader.Name;
						break;
					case XmlNodeType.Text: // element value
						lastValue = reader.Value;
						
						if (!string.IsNullOrEmpty(lastElementName) && !string.IsNullOrEmpty(lastValue))
						{
							// A duplicate name throws here inside the static constructor. It
							// surfaces as TypeInitializationException, and the class is then
							// unusable for the rest of the process.
							settings.Add(lastElementName, lastValue);
						}
						break;
					case XmlNodeType.EndElement: // end tag
						// Reset for the next sibling element
						lastElementName = lastValue = string.Empty;
						break;
					default:
						break;
					}
				}
			}
			
			string element;
			if (settings.TryGetValue("SerialNumber", out element))
			{
				serialNumber = element;
			}
			
			// FirmwareVersion wins, and FirmwareRevision is read only when FirmwareVersion is
			// absent.
			if (settings.TryGetValue("FirmwareVersion", out element))
			{
				firmwareRevision = element;
			}
			// Maintain backwards compatibility with (incorrectly named) device.xml
			else if (settings.TryGetValue("FirmwareRevision", out element))
			{
				firmwareRevision = element;
			}
			
			if (settings.TryGetValue("DeviceType", out element))
			{
				deviceType = element;
			}

			if (settings.TryGetValue("DeviceSku", out element))
			{
				deviceSku = element;
			}

			if (settings.TryGetValue("PcbRevision", out element))
			{
				pcbRevision = element;
			}
			
			if (settings.TryGetValue("ChipRevision", out element))
			{
				chipRevision = element;
			}
		}
		
		/// <summary>
		/// Gets the serial number.
		/// </summary>
		public static string SerialNumber
		{
			get
			{
				return serialNumber;
			}
		}
		
		/// <summary>
		/// Gets the firmware revision.
		/// </summary>
		public static string FirmwareRevision
		{
			get
			{
				return firmwareRevision;
			}
		}

		/// <summary>
		/// Gets the type of the device.
		/// </summary>
		public static string DeviceType
		{
			get
			{
				return deviceType;
			}
		}

		/// <summary>
		/// Gets the device SKU.
		/// </summary>
		public static string DeviceSku
		{
			get
			{
				return deviceSku;
			}
		}

		/// <summary>
		/// Gets the PCB revision.
		/// </summary>
		public static string PcbRevision
		{
			get
			{
				return pcbRevision;
			}
		}
		
		/// <summary>
		/// Gets the chip revision.
		/// </summary>
		public static string ChipRevision
		{
			get
			{
				return chipRevision;
			}
		}
	}
}
