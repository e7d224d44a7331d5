/*
 * Defines a flags enum for password-change outcomes; every value is a distinct power of two, so
 * results combine with bitwise OR.
 */
using System;
using System.Security.Cryptography;

namespace Matrox.Utilities
{
    /// <summary>
    /// Indicates the state of DS-X device's password.
    /// </summary>
    [Flags]
    public enum PasswordChangeResult
    {
        /// <summary>
        /// Success is 1 rather than 0, so a value of 0 means no flag is set.
        /// </summary>
        Success = 1,
        OldPasswordInvalid = 2,
        NewPasswordInvalid = 4,
        NewPasswordMissing = 8,
        FailedPCSide = 16,
        FailedDeviceSide = 32,
        InaccessibleDevicesExist = 64,
        DeviceAlreadyAccessible = 128,
        DeviceAddressUnknown = 256,
        DeviceAccessDenied = 512
    }
}
