using System.Threading;
using System.Windows;

namespace ValtaNix.UI
{
    /// <summary>
    /// The application: loads the string resources and keeps a single instance of the program
    /// running through a named mutex taken at startup.
    /// </summary>
    public partial class App : Application
    {
        private const string SingleInstanceMutexName = "ValtaNix.UI.SingleInstance";

        private static Mutex singleInstanceMutex;

        /// <summary>
        /// Gets a string from the application resources; null when the key is missing.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The string, or null.</returns>
        public static string LoadString(string key)
        {
            string message = System.Windows.Application.Current.TryFindResource(key) as string;
            return message;
        }

        /// <summary>
        /// Releases the single-instance guard, so that a new instance can start (e.g. before a restart).
        /// </summary>
        public static void CleanSingleInstance()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Dispose();
                singleInstanceMutex = null;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            bool createdNew;
            var mutex = new Mutex(true, SingleInstanceMutexName, out createdNew);
            if (!createdNew)
            {
                // Another instance is running: leave without opening the main window.
                // Shutdown() would only queue the exit, and WPF would still build the StartupUri window.
                mutex.Dispose();
                System.Environment.Exit(0);
                return;
            }

            singleInstanceMutex = mutex;
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            CleanSingleInstance();
            base.OnExit(e);
        }
    }
}
