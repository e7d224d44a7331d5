namespace ValtaNix.Service
{
	/// <summary>
	/// Where a device lies relative to this machine's subnet.
	/// </summary>
	public enum DeviceLocation
	{
		Unknown,
		WithinSameSubnet,
		InDifferentSubnet
	}
}
