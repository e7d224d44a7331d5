using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Shows one splash screen at a time on its own UI thread, so that it keeps animating while the
    /// calling thread is busy, and closes it again.
    /// </summary>
    internal static class SplashScreenControl
    {
        private static ISplashScreen splashScreen;
        private static Dispatcher splashDispatcher;

        /// <summary>
        /// Shows a new splash screen of type T; does nothing while one is shown.
        /// </summary>
        public static void Show<T>() where T : Window, ISplashScreen, new()
        {
            if (splashScreen != null)
            {
                return;
            }

            using (var shown = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    T window = new T();
                    splashScreen = window;
                    splashDispatcher = Dispatcher.CurrentDispatcher;
                    // The thread ends with its window.
                    window.Closed += (sender, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    window.Show();
                    shown.Set();
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                shown.WaitOne();
            }
        }

        /// <summary>
        /// Closes the splash screen shown by Show; does nothing when none is shown.
        /// </summary>
        public static void Close()
        {
            ISplashScreen screen = splashScreen;
            Dispatcher dispatcher = splashDispatcher;
            if (screen == null)
            {
                return;
            }

            splashScreen = null;
            splashDispatcher = null;
            dispatcher.BeginInvoke(new Action(screen.CloseSplashScreen));
        }
    }
}
