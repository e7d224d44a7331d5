using System;

namespace ValtaNix.Core
{
    /// <summary>
    /// Data sent to a device along with its settings but not kept as part of them: the
    /// credentials of the recording storage, when the user entered them (UI RecordingCredentialsEditor).
    /// </summary>
    [Serializable]
    public class DeviceSettingsExtraData
    {
        public string RecordingUserName { get; set; }
        public string RecordingPassword { get; set; }
    }
}
