using System.Windows;

namespace ValtaNix.UI
{
    /// <summary>
    /// Extension methods for windows.
    /// </summary>
    internal static class WindowExtensions
    {
        /// <summary>
        /// Sets the window's width and height from a size.
        /// </summary>
        public static void SetSize(this Window window, Size size)
        {
            window.Width = size.Width;
            window.Height = size.Height;
        }
    }
}
