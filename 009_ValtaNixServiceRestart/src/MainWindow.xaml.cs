using System;
using System.Windows;
using System.ServiceProcess;

namespace ValtaNix.Service.Restart {
	/// <summary>
	/// ValtaNix.Serviceを再起動するツール
	/// </summary>
	public partial class MainWindow : Window {

		public MainWindow() {
			this.InitializeComponent();

			bool silent = false;

			string[] allArgments = Environment.GetCommandLineArgs();
			foreach (string one in allArgments) {
				// Exact, case-sensitive match; "/S" does not enable silent mode.
				if (one.Equals("/s")) {
					silent = true;
				}
			}

			// Runs before the window is ever shown, so the whole restart happens during
			// construction and Close follows at once.
			this.RestartService(silent);
			this.Close();
		}

		private void RestartService(bool silent) {
			try {
				ServiceController service = new ServiceController("ValtaNix.Service");
				bool isTimeout = false;

				if (service.Status == ServiceControllerStatus.Running) {
					service.Stop();
					try {
						service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(10000));
					} catch (System.ServiceProcess.TimeoutException) {
						isTimeout = true;
					}

					if (isTimeout && (silent == false)) {
						MessageBox.Show(
							App.LoadString("Result.WindowsService.StopFailed"),
							App.LoadString("DialogTitle"),
							MessageBoxButton.OK,
							MessageBoxImage.Hand
						);
					}
				}

				// WaitForStatus refreshes Status, so after a completed stop this check sees Stopped;
				// a stop that timed out leaves the service stopping, where Start would throw, so the
				// start is skipped. A service that was not running skips the stop and goes straight
				// to start.
				if (!isTimeout && service.Status != ServiceControllerStatus.Running) {
					service.Start();
					try {
						service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));
					} catch (System.ServiceProcess.TimeoutException) {
						// A start that does not reach Running in time is reported as failed.
						isTimeout = true;
					}

					if (silent == false) {
						if (isTimeout) {
							MessageBox.Show(
								App.LoadString("Result.WindowsService.StartFailed"),
								App.LoadString("DialogTitle"),
								MessageBoxButton.OK,
								MessageBoxImage.Hand
							);

						} else {
							MessageBox.Show(
								App.LoadString("Result.WindowsService.StartSuccess"),
								App.LoadString("DialogTitle"),
								MessageBoxButton.OK,
								MessageBoxImage.Asterisk
							);
						}
					}
				}

			} catch (Exception) {
				if (silent == false) {
					MessageBox.Show(
						App.LoadString("Result.WindowsService.StartFailed"),
						App.LoadString("DialogTitle"),
						MessageBoxButton.OK,
						MessageBoxImage.Hand
					);
				}

			}
		}
	}
}
