namespace ValtaNix.UI
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class to hold native methods
    /// </summary>
    internal class NativeMethods
    {
        // Returns the system's double click time
        [DllImport("user32.dll")]
        public static extern UInt32 GetDoubleClickTime();

        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read or write the window style bits.
        /// </summary>
        public const int GWL_STYLE = -16;
        /// <summary>
        /// Clearing this bit from the style removes the system menu and its close button from the
        /// title bar.
        /// </summary>
        public const int WS_SYSMENU = 0x00080000;
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
