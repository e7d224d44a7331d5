using System.Windows;

namespace ValtaNix.UI
{
    /// <summary>
    /// Base of a device's statistics shown on screen.
    /// </summary>
    internal abstract class UIDeviceStatistics : DependencyObject
    {
    }
}
