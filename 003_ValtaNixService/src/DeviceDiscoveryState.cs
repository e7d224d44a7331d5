namespace ValtaNix.Service
{
	/// <summary>
	/// Where a device stands in discovery. The names match ValtaNix.Core.DeviceAccessibility, which
	/// the controller maps it to by name.
	/// </summary>
	public enum DeviceDiscoveryState
	{
		Lost,
		FoundByUpnp,
		Accessible,
		NotDiscovered,
		Discoverable,
		Removed
	}
}
