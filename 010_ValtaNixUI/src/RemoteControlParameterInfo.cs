using System.Text;

namespace ValtaNix.UI
{
    /// <summary>
    /// Bit rate encoding modes.
    /// </summary>
    internal enum BitRateEncodingType : int
    {
        /// <summary>
        /// The numeric values are fixed because they are exchanged with the device as integers; do
        /// not renumber.
        /// </summary>
        VariableBitRate = 0,
        ConstantBitRate = 1,
    }
    /// <summary>
    /// Both is Hdmi and Vga combined as bits, 1 | 2 = 3.
    /// </summary>
    internal enum DisplayOutputPort : int
    {
        None = 0,
        Hdmi = 1,
        Vga = 2,
        Both = 3,
    }
    /// <summary>
    /// Operations to update fail-safe time
    /// </summary>
    internal enum FailSafeUpdateOperation : int
    {
        /// <summary>
        /// KeepCurrent leaves the device's fail-safe setting unchanged.
        /// </summary>
        Enable = 0,
        Disable = 1,
        KeepCurrent = 2,
    }
    /// <summary>
    /// Stream notification
    /// </summary>
    internal enum NotificationType : int
    {
        /// <summary>
        /// Members after None take 1, 2 and 3 implicitly, so inserting a member shifts every later
        /// value.
        /// </summary>
        None = 0,

        // Recording storage full notification
        RecordingStorageFull,

        // Recording storage error due to wrong credentials notification
        RecordingStorageCredentialsError,

        // Recording storage error due to wrong path notification
        RecordingStoragePathError,
    }
    public enum OperationResult : int
    {
        None=0,
        Success,
        Failure
    }

    /// <summary>
    /// Values are fixed numbers for the serial port mode; keep them stable.
    /// </summary>
    internal enum RS232EnableMode : int
    {
        Disabled = 0,
        Conduit = 1,
        Tcp_Server = 2,
    }
    /// <summary>
    /// Options for the custom task window buttons.
    /// </summary>
    public enum TaskWindowCommonButtonID : int
    {
        /// <summary>
        /// None is -1 so that it stays distinct from Yes, which is 0.
        /// </summary>
        None = -1,

        Yes = 0,
        No = 1,
        Ok = 2,
        Cancel = 3,
        Retry = 4,
    }
    /// <summary>
    /// The options for a custom task window.
    /// </summary>
    public struct TaskWindowOptions
    {
        /// <summary>
        /// Gets or sets a window that the custom task window will be owned by.
        /// </summary>
        public System.Windows.Window Owner;

        /// Gets or sets the window title. 
        public string Title;
        /// <summary>
        /// Gets or sets the main instructions.
        /// </summary>
        public string MainInstructions;
        /// <summary>
        /// Gets or sets the content text in the middle of the customer task window.
        /// </summary>
        public string Content;
        /// <summary>
        /// Gets or sets the icon shown on the main part of task window.
        /// </summary>
        public System.Windows.Media.ImageSource MainIcon;
        /// <summary>
        /// Gets or sets the collection of custom command buttons.
        /// </summary>
        public TaskWindowButtonData[] CommandButtons;
    }
    /// <summary>
    /// Operations to adjust ValtaNix system time
    /// </summary>
    internal enum TimeAdjustOperation : int
    {
        /// <summary>
        /// KeepCurrent is 4 and leaves the time settings unchanged.
        /// </summary>
        System = 0,
        UserDefined = 1,
        EnableNetworkTimeProtocolServer = 2,
        DisableNetworkTimeProtocolServer = 3,
        KeepCurrent = 4,
    }
    internal enum UIDecodingSourceType : int
    {
        None = 0,

        /// <summary>
        /// UserDefined is 1, Encoder 2 and Mixed 3 by implicit numbering; adding members in between
        /// changes them.
        /// </summary>
        UserDefined,

        // Encoder's raw video
        Encoder,

        // Mix of 2 encoders' raw videos
        Mixed,
    }
}
