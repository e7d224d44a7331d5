using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Globalization;

namespace Matrox.Utilities.Device
{
	/// <summary>
	/// A static class used to load generic settings in a read-only way
	/// </summary>
	public static class ReadOnlySettings
	{
		private static Dictionary<string, string> settings = new Dictionary<string, string>();
		private static bool alreadyLoaded = false;
		
		/// <summary>
		/// Keys are the slash-joined element path from the root. For example,
		/// &lt;config&gt;&lt;net&gt;&lt;port&gt;80&lt;/port&gt;&lt;/net&gt;&lt;/config&gt; gives
		/// "config/net/port" = "80".
		/// </summary>
		public static string Get(string name)
		{
			return Get(name, string.Empty);
		}
		
		public static string Get(string name, string defaultValue)
		{
			Load();
			string value = defaultValue;
			if (!settings.TryGetValue(name, out value))
			{
				value = defaultValue;
			}
			return value;
		}
		
		/// <summary>
		/// Returns a bool or the specified defaultValue
		/// </summary>
		public static bool Get(string name, bool defaultValue)
		{
			// The default formats as "True" or "False", which TryParse accepts without regard to
			// case.
			String value = Get(name, defaultValue.ToString());
			bool result;
			if (!Boolean.TryParse(value, out result))
			{
				result = defaultValue;
			}
			return result;
		}
		
		/// <summary>
		/// Returns an int or the specified defaultValue
		/// </summary>
		public static int Get(string name, int defaultValue)
		{
			String value = Get(name, defaultValue.ToString(CultureInfo.InvariantCulture));
			int result;
			if (!int.TryParse(value, out result))
			{
				result = defaultValue;
			}
			return result;
		}
		
		/// <summary>
		/// Returns a long or the specified defaultValue
		/// </summary>
		public static long Get(string name, long defaultValue)
		{
			String value = Get(name, defaultValue.ToString(CultureInfo.InvariantCulture));
			long result;
			if (!long.TryParse(value, out result))
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Returns a double or the specified defaultValue
		/// </summary>
		public static double Get(string name, double defaultValue)
		{
			String value = Get(name, defaultValue.ToString(CultureInfo.InvariantCulture));
			double result;
			if (!double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
			{
				result = defaultValue;
			}
			return result;
		}
		
		private static void Load()
		{
			if (alreadyLoaded)
			{
				return; // the settings will not change so just run once
			}
			// The flag is set before reading, so a missing or failing file is not retried. An
			// exception during parsing leaves the settings partly filled.
			alreadyLoaded = true;
			string path = "/rw/config/settings.xml";
			FileInfo file = new FileInfo(path);
			if (!file.Exists)
			{
				return; // no settings available
			}
			List<string> elements = new List<string>();
			using (XmlTextReader reader = new XmlTextReader(path))
			{
				// Null resolver: no external entities or DTDs are fetched.
				reader.XmlResolver = null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
					case XmlNodeType.Element: // start tag
						if (!reader.IsEmptyElement)
						{
							elements.Add(reader.Name);
						}
						break;
					case XmlNodeType.Text: // element value
						// Only Text nodes become settings. Attributes, CDATA and empty elements
						// give no entry.
						AddSetting(elements, reader.Value);
						break;
					case XmlNodeType.EndElement: // end tag
						if (elements.Count > 0)
						{
							elements.RemoveAt(elements.Count - 1);
						}
						break;
					default:
						break;
					}
				}
			}
		}

		private static void AddSetting(List<string> path, string value)
		{
			if (path.Count == 0)
			{
				return; // ignore
			}
			StringBuilder buffer = new StringBuilder();
			foreach (string element in path)
			{
				if (buffer.Length != 0)
				{
					buffer.Append("/");
				}
				buffer.Append(element);
			}
			// A repeated path, such as two sibling elements with the same name holding text,
			// keeps the last value.
			settings[buffer.ToString()] = value;
		}
	}
}
