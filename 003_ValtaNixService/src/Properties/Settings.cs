namespace ValtaNix.Service.Properties
{
	using System.Configuration;

	/// <summary>
	/// The service's settings, read from the applicationSettings section of ValtaNix.Service.exe.config.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return DefaultInstance; }
		}

		/// <summary>
		/// Milliseconds between two saves of the known devices (DeviceStore.xml).
		/// </summary>
		[ApplicationScopedSetting]
		[DefaultSettingValue("30000")]
		public double SaveDeviceStoreInterval
		{
			get { return (double)this["SaveDeviceStoreInterval"]; }
		}
	}
}
