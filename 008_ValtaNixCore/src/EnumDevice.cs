using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Identify how a device can be reached; the names are those of the service's discovery
    /// states, which are mapped to these by name.
    /// </summary>
    public enum DeviceAccessibility
    {
        Lost,
        FoundByUpnp,
        Accessible,
        NotDiscovered,
        Discoverable,
        Removed
    }

    /// <summary>
    /// Identify the parts of a device that a change notification carries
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

    /// <summary>
    /// Identify how the list of known devices changed
    /// </summary>
    public enum DeviceListChange
    {
        Added,
        Removed
    }

    /// <summary>
    /// Identify the rights a user name and password give on a device
    /// </summary>
    public enum UserRole
    {
        Undefined,
        Guest,
        Observer,
        Installator,
        Administrator
    }
}
