/*
 * Starts, stops or reboots the group of decoders held by the window's data context. Each button
 * passes its operation and a failure text key to Run. Run shows a progress splash screen during
 * the call, closes it, and reports any failures in a warning message.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Core;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Interaction logic for MultiDecoderPane.xaml: starts, stops or reboots the decoders of its
    /// UIMultiDecoderDetails data context.
    /// </summary>
    internal partial class MultiDecoderPane : DXWindow
    {
        public MultiDecoderPane()
        {
            InitializeComponent();
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Decoders begin streaming with Play rather than Start, which is the encoder's action.
            Run(() => (DataContext as UIMultiDecoderDetails).SetStreamAction(StreamAction.Play), "DeviceStartStopFailed");
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            Run(() => (DataContext as UIMultiDecoderDetails).SetStreamAction(StreamAction.Stop), "StopFailed");
        }

        private void RebootButton_Click(object sender, RoutedEventArgs e)
        {
            Run(() => (DataContext as UIMultiDecoderDetails).Reboot(), "RebootFailed");
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs the operation under a splash screen and shows the failures, if any.
        /// </summary>
        private void Run(Func<ResultCollection> operation, string failureKey)
        {
            SplashScreenControl.Show<IndeterminateProgressSplashScreen>();
            // The operation blocks the UI thread, but the splash screen keeps animating because
            // SplashScreenControl runs it on its own thread.
            ResultCollection results = operation();
            SplashScreenControl.Close();

            // A fully successful result shows no message. The key gives the headline, and the
            // results give the details.
            if (results.IsFailurePresent())
            {
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString(failureKey), UIHelper.GetErrorMessageFromResult(results), UIHelper.ImageSourceWarning, this);
            }
        }
    }
}
