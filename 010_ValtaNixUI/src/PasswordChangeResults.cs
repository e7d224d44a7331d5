using System;

namespace ValtaNix.UI
{
    /// <summary>
    /// Outcomes of a password change on devices; the outcomes of several devices are ORed together.
    /// </summary>
    [Flags]
    internal enum PasswordChangeResults
    {
        NoActionTaken = 0,
        Succeeded = 1,
        SucceededPasswordWasAlreadyValid = 2,
        Unavailable = 4,
        FailedNoPermission = 8,
        FailedUnknownError = 16,
    }
}
