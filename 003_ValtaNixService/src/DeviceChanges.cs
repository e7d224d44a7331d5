namespace ValtaNix.Service
{
	using System;

	/// <summary>
	/// Parts of a device that a store update changed. The values match ValtaNix.Core.DeviceChanges,
	/// so a combination maps to the same combination.
	/// </summary>
	[Flags]
	public enum DeviceChanges
	{
		None = 0,
		Accessibility = 1,
		Information = 2,
		Settings = 4,
		Statistics = 8,
		UploadProgress = 16,
		DeviceTime = 32,
		UserAccount = 64
	}
}
