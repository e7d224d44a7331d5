// Stand-in for DevExpress WPF core (DevExpress.Xpf.Core), not the vendor's code: written from the
// callers in 010_ValtaNixUI, which use DXWindow as the root of their windows, DXContentPresenter in
// the device tile templates and ISplashScreen on their splash windows.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// A plain WPF window.
    /// </summary>
    public class DXWindow : Window
    {
    }

    /// <summary>
    /// A plain WPF content presenter.
    /// </summary>
    public class DXContentPresenter : ContentPresenter
    {
    }

    /// <summary>
    /// A splash window that closes itself.
    /// </summary>
    public interface ISplashScreen
    {
        /// <summary>
        /// Closes the splash window.
        /// </summary>
        void CloseSplashScreen();
    }
}
