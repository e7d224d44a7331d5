/*
 * Main window of a desktop tool that lists encoder and decoder devices and manages them through a
 * device controller reached from a background Windows service. The constructor checks for the
 * service, offers to start it, measures DNS response time, and only then builds the UI model and
 * repeats a first-time password dialog until a stored record exists; otherwise it reports the
 * missing service and closes. Once loaded, a 5-second timer re-checks the service from the
 * dispatcher thread and either restarts the application or shuts it down. Tile clicks share the
 * last-click timestamp, last-clicked device and range anchor fields to handle plain, Ctrl, Shift
 * and double-click selection. Menu and canvas handlers filter the model's device list under its
 * lock and open modal dialogs. On close the window writes the encoder and decoder order to files,
 * terminates the controller and disposes the timer.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.LayoutControl;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Matrox.Utilities;
using ValtaNix.Core;

using Timer = System.Timers.Timer;

namespace ValtaNix.UI
{
    internal partial class MainWindow : DXWindow, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MainWindow));
        /// <summary>
        /// Read once per process and compared with differences of MouseButtonEventArgs.Timestamp
        /// values, which are in milliseconds, to detect a double click on the same tile.
        /// </summary>
        private static readonly int DoubleClickTime = (int)NativeMethods.GetDoubleClickTime();
        /// <summary>
        /// Static and assigned only after the factory has initialized; it is set to null in
        /// DXWindow_Closed only when termination reports success, and every handler that uses it
        /// assumes it is set.
        /// </summary>
        private static IDeviceController deviceController;
        private UIModel model;
        private UIValtaNixSettings valtaNixSettings;
        /// <summary>
        /// Timestamp of the previous tile click, used with lastDeviceClicked so that a double click
        /// needs both a short gap and the same device.
        /// </summary>
        private int lastClickTimestamp;
        /// <summary>
        /// When true, StartServiceIfNecessary treats the service as running without asking it, and
        /// MainWindow_Loaded starts no polling timer.
        /// </summary>
        private bool disableServiceCheck; // DRC-687 Windows 10 work around: Don't do service check if we detect the command line argument '/CL'
        private UIDevice lastDeviceClicked;
        /// <summary>
        /// Anchor for Shift ranges; plain and Ctrl clicks move it, Shift clicks do not, so repeated
        /// Shift clicks all extend from the same tile.
        /// </summary>
        private UIDevice selectionRangeDeviceMarker;
        /// <summary>
        /// Created in MainWindow_Loaded only when service checks are on, so it can stay null and
        /// every use tests for that.
        /// </summary>
        private Timer persistServiceTimer;

        public MainWindow()
        {
            // DRC-687 Windows 10 work around: Don't do service check if we detect the command line argument '/CL'
            string[] arguments = Environment.GetCommandLineArgs();
            // Matching ignores case, so "/CL" and "/cl" both count, and any argument is checked,
            // including the program path at index 0.
            this.disableServiceCheck = arguments.Any(arg => arg.ToLowerInvariant() == "/cl");

            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;

            // Can block the constructor for two waits of about 11 seconds each: one while the
            // service starts and one while the controller connects. It returns true only when the
            // controller has initialized.
            bool serviceRunning = StartServiceIfNecessary();
            // DNS profiling also runs when checks are disabled, even if the controller failed to
            // initialize.
            if (this.disableServiceCheck || serviceRunning)
            {
                ProfileDnsResponse();
            }

            if (serviceRunning)
            {
                // The factory instance is read only here, after Initialize has succeeded inside
                // StartServiceIfNecessary.
                deviceController = DeviceControllerFactory.Instance;
                // Controls are created only on this branch; on the failure branch the named
                // controls such as dockLayoutManager never exist.
                this.InitializeComponent();
                // Closing this window ends the application even while other windows are still
                // open.
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                this.model = new UIModel(Dispatcher, deviceController);

                // prompt for password on first time, again until one is stored
                bool firstTime;
                // A null result means no admin password is stored yet; the loaded record is
                // disposed as soon as it has been tested.
                using (var u = UserPersistedInfo.Load())
                {
                    firstTime = (u == null); // no admin password yet set
                }
                // The dialog is shown again each time it closes without a record having been
                // stored, so the only way out is storing a password. It has no owner because the
                // main window is not shown yet.
                while (firstTime)
                {
                    var dlg = new PasswordWindow
                    {
                        IsFirstTime = true,
                        Model = this.model
                    };
                    dlg.ShowDialog();
                    using (var u = UserPersistedInfo.Load())
                    {
                        firstTime = (u == null);
                    }
                }
            }
            else
            {
                string message;
                // The SSDP check only picks the wording of the error; both branches end by closing
                // the window.
                if (IsSSDPServiceDisabled())
                {
                    message = App.LoadString("SSDPServiceNotRunning");
                }
                else
                {
                    message = App.LoadString("WinServiceNotRunning");
                }

                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), message, null, UIHelper.ImageSourceError, null);

                this.Close();
            }
        }

        /// <summary>
        /// Releases only the polling timer, and setting the field to null makes a second call do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.persistServiceTimer != null)
            {
                this.persistServiceTimer.Dispose();
                this.persistServiceTimer = null;
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // DRC-687 Windows 10 work around: Don't do service check if we detect the command line argument '/CL'
            if (!this.disableServiceCheck)
            {
                // Interval is 5000 ms, and Elapsed is raised on a thread-pool thread, so the
                // handler marshals to the dispatcher before doing any work.
                this.persistServiceTimer = new Timer(5000);
                this.persistServiceTimer.Elapsed += this.OnTimerEventWorker;
                this.persistServiceTimer.Enabled = true;
                this.persistServiceTimer.Start();
            }

            // Contact failures reported by the controller, including those for addresses entered
            // in the add-device dialog, are shown through DeviceMonitor_DeviceAddFailed.
            deviceController.DeviceContactFailed += DeviceMonitor_DeviceAddFailed;
            DataContext = model;
            // The settings panel binds to its own settings object rather than to the model set as
            // DataContext just above.
            settingsDocumentPanel.DataContext = this.valtaNixSettings = new UIValtaNixSettings();

            string mainWindowLayoutFilePath = FileLocations.MainWindowLayoutFilePath;
            // Restores window size and dock layout from the file that MainWindow_Closing writes.
            DockWindowSizeAndLayout.Restore(this, this.dockLayoutManager, mainWindowLayoutFilePath);
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Layout is saved only when no earlier Closing handler has cancelled the close.
            if (!e.Cancel)
            {
                string mainWindowLayoutFilePath = FileLocations.MainWindowLayoutFilePath;
                DockWindowSizeAndLayout.Save(this.dockLayoutManager, mainWindowLayoutFilePath, this.Width, this.Height);
            }
        }

        private void DeviceMonitor_DeviceAddFailed(object sender, IPAddressEventArgs args)
        {
            // Any foundDevices handling must be done on main thread (the one the Dispatcher lives on).
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The address is inserted into the localized format string using the current
                // culture.
                string message = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    App.LoadString("AddDeviceFailedFormat"),
                    args.Address);

                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), message, App.LoadString("AddDeviceFailedDetails"), UIHelper.ImageSourceWarning, null);
            }));
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            // Saving runs first so the model's lists are still intact before the controller is
            // terminated.
            SaveDevicesOrderedLists();

            // Safely close monitors and idle threads.
            if (DeviceControllerFactory.Terminate())
            {
                // The field is cleared only when termination reports success; otherwise it keeps
                // the old reference.
                deviceController = null;
            }

            // Disposing here stops the polling timer, so it cannot fire against a closed window.
            this.Dispose();
        }

        private void DeviceTile_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The sender is expected to be a DXContentPresenter whose DataContext is the tile's
            // UIDevice.
            var content = sender as DXContentPresenter;
            var d = content.DataContext as UIDevice;
            // Example: a previous click at 1000 and this one at 1300 give a gap of 300; with a 500
            // ms system setting and the same tile, this counts as a double click.
            int timestampDiff = e.Timestamp - this.lastClickTimestamp;
            this.lastClickTimestamp = e.Timestamp;
            // Casting to object forces a reference comparison, so an overloaded equality operator
            // on UIDevice cannot affect the test.
            bool isDoubleClick = (timestampDiff < DoubleClickTime) && ((object)d == (object)this.lastDeviceClicked);

            bool ctrlKey = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            bool shiftKey = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));

            // Every click first clears selections of the other device type, so encoders and
            // decoders are never selected together.
            DeselectDevicesOfOtherTypes(d);
            // Focusing the tile lets DeviceTile_KeyUp receive Delete, Space and Return for it.
            content.Focus();
            if (!ctrlKey && !shiftKey)
            {
                // A plain click makes this the only selection and the new range anchor; only this
                // branch can open details on a double click.
                SelectThisDevice(d);
                this.selectionRangeDeviceMarker = d;
                if (isDoubleClick)
                {
                    OpenDetails(d);
                }
            }
            else if (ctrlKey && !shiftKey)
            {
                // Ctrl toggles this tile without touching the others and moves the anchor here.
                d.Selected = !d.Selected;
                this.selectionRangeDeviceMarker = d;
            }
            else if (!ctrlKey && shiftKey)
            {
                // Shift replaces the selection with the range from the anchor; with no anchor the
                // click changes nothing.
                if (this.selectionRangeDeviceMarker != null)
                {
                    DeselectAllDevices();
                    SelectRangeUpTo(d);
                }
            }
            else if (ctrlKey && shiftKey)
            {
                if ((shiftKey) && (this.selectionRangeDeviceMarker != null))
                {
                    // Ctrl and Shift together add the range to the existing selection without
                    // clearing it first.
                    SelectRangeUpTo(d);
                }
            }

            // Recorded for every modifier combination, so a Ctrl click followed quickly by a plain
            // click on the same tile also counts as a double click.
            this.lastDeviceClicked = d;
            e.Handled = true;
        }

        private void SettingsCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var canvas = sender as Canvas;
            // The canvas's own context menu is opened below the canvas on a left click.
            canvas.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            canvas.ContextMenu.PlacementTarget = canvas;
            canvas.ContextMenu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// Marking the right click handled keeps the default handling from opening the menu, so it
        /// opens only from the left click.
        /// </summary>
        private void SettingsCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignore event (ovrerride default context menu handling)
            e.Handled = true;
        }

        private void DeleteCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            object data = canvas.DataContext;
            IEnumerable<UIDevice> selectedDevices;
            lock (model.SyncLockDevices)
            {
                // Only lost devices are picked here, so DeleteDevice never shows its denial
                // message for accessible selections in this path.
                selectedDevices = this.model.Devices.Where(d => (d.Selected && d.Accessibility == DeviceAccessibility.Lost));
            }
            foreach (UIDevice d in selectedDevices)
            {
                DeleteDevice(d);
            }
            e.Handled = true;
        }

        private void PasswordCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            object data = canvas.DataContext;
            IEnumerable<UIDevice> selectedDevices;
            IEnumerable<UIDevice> accessibleDevices;
            lock (model.SyncLockDevices)
            {
                // Devices with the Administrator or Undefined role are the ones passed to the dialog.
                // NoAccessibleDevice is computed across all devices, not only the selected ones.
                selectedDevices = this.model.Devices.Where(d => (d.Selected && (d.UserRole == UserRole.Administrator || d.UserRole == UserRole.Undefined)));
                accessibleDevices = this.model.Devices.Where(d => (d.Accessibility == DeviceAccessibility.Accessible));
            }
            var dlg = new UpdatePasswordWindow
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DeviceController = deviceController,
                Devices = selectedDevices,
                Model = this.model,
                NoAccessibleDevice = (accessibleDevices.Count() == 0)
            };
            dlg.ShowDialog();
            e.Handled = true;
        }

        private void DeviceTile_KeyUp(object sender, KeyEventArgs e)
        {
            var content = sender as DXContentPresenter;
            var device = content.DataContext as UIDevice;
            switch (e.Key)
            {
                // Delete and Space/Return act on the focused tile's device only, not on the whole
                // selection.
                case Key.Delete:
                    DeleteDevice(device);
                    e.Handled = true;
                    break;
                case Key.Space:
                case Key.Return:
                    OpenDetails(device);
                    e.Handled = true;
                    break;
            }
        }

        private void DeleteDevice(UIDevice device)
        {
            // Only lost devices can be removed; any other device gets a warning owned by this
            // window and stays in the list.
            if (device.Accessibility == DeviceAccessibility.Lost)
            {
                this.model.RemoveLostDevice(device);
            }
            else
            {
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("DeviceDeleteDenied"), App.LoadString("DeviceDeleteDeniedDetails"), UIHelper.ImageSourceWarning, this);
            }
        }

        private void SettingsPage_ButtonChangePassword_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog as the first-time prompt, but owned by this window and with IsFirstTime
            // off.
            var dlg = new PasswordWindow
            {
                Owner = this,
                Model = this.model,
                IsFirstTime = false
            };
            dlg.ShowDialog();
        }

        private void ButtonAddDevice_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new AddDeviceDlg();
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Model = this.model;
            dlg.ShowDialog();
            // A null address means nothing was entered; otherwise the return value of
            // TryContactDevice is not used, and failures are reported through the contact-failed
            // event.
            if (dlg.Address != null)
            {
                deviceController.TryContactDevice(dlg.Address);
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            IEnumerable<UIDevice> selectedDevices;
            lock (model.SyncLockDevices)
            {
                // GetType equality matches UIEncoder exactly, not types derived from it.
                selectedDevices = this.model.Devices.Where(d => (d.Selected && d.Accessibility == DeviceAccessibility.Accessible && d.GetType() == typeof(UIEncoder)));
            }
            // The foreach casts each item, so every item in this menu must be a MenuItem.
            foreach (MenuItem item in contextMenu.Items)
            {
                switch (item.Name)
                {
                    case "controlMenuItem":
                        // Control is enabled only when exactly one accessible encoder is selected.
                        item.IsEnabled = (selectedDevices.Count() == 1);
                        break;
                }
            }
        }

        private void MenuItemControl_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<UIDevice> selectedDevices;
            lock (model.SyncLockDevices)
            {
                // Any accessible type counts here. One device opens its own pane; any other count,
                // including zero, goes to the multi-device path, which keeps only decoders and
                // opens nothing if none remain.
                selectedDevices = this.model.Devices.Where(d => (d.Selected && d.Accessibility == DeviceAccessibility.Accessible));
            }
            int num = selectedDevices.Count();
            if (selectedDevices.Count() == 1)
            {
                OpenDetails(selectedDevices.First());
            }
            else
            {
                OpenDetailsForMultipleDevices(selectedDevices);
            }
        }

        private void MenuItemDateTime_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<UIDevice> selectedDevices;
            lock (model.SyncLockDevices)
            {
                selectedDevices = this.model.Devices.Where(d => (d.Selected && d.Accessibility == DeviceAccessibility.Accessible));
            }
            // Nothing opens when no accessible device is selected; the view model is disposed
            // after the modal dialog returns.
            if (selectedDevices.Count() > 0)
            {
                using (var vm = new UIMultiTimeAdjust(selectedDevices))
                {
                    var dlg = new TimeAdjustWindow()
                    {
                        DataContext = vm,
                        Owner = this
                    };
                    dlg.ShowDialog();
                }
            }
        }

        private void MenuItemFailsafe_Click(object sender, RoutedEventArgs e)
        {
            // Only exact UIDecoder instances that are selected and accessible are passed to the
            // failsafe dialog.
            IEnumerable<UIDevice> selectedDevices = this.model.Devices.Where(d => 
                (d.Selected && d.Accessibility == DeviceAccessibility.Accessible && d.GetType() == typeof(UIDecoder)));
            if (selectedDevices.Count() > 0)
            {
                using (var vm = new UIMultiFailsafe(selectedDevices))
                {
                    var dlg = new FailsafeWindow()
                    {
                        DataContext = vm,
                        Owner = this
                    };
                    dlg.ShowDialog();
                }
            }
        }

        private void HelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is available at all times, regardless of selection or state.
            e.CanExecute = true;
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UIHelper.ShowHelpFile(this);
        }

        private void DeselectAllDevices()
        {
            lock (model.SyncLockDevices)
            {
                foreach (UIDevice d in this.model.Devices)
                {
                    d.Selected = false;
                }
            }
        }

        /// <summary>
        /// A single pass selects the given device and clears every other one, all under the device
        /// lock.
        /// </summary>
        private void SelectThisDevice(UIDevice device)
        {
            lock (model.SyncLockDevices)
            {
                foreach (UIDevice d in this.model.Devices)
                {
                    d.Selected = (d == device);
                }
            }
        }

        /// <summary>
        /// Exact runtime types are compared, so a subclass counts as a different type.
        /// </summary>
        private void DeselectDevicesOfOtherTypes(UIDevice device)
        {
            foreach (UIDevice d in this.model.Devices)
            {
                if (d.GetType() != device.GetType())
                {
                    d.Selected = false;
                }
            }
        }

        private void SelectRangeUpTo(UIDevice device)
        {
            // Counts how many range ends have been passed so far; tiles are selected while exactly
            // one end has been passed.
            int markerCount = 0;

            FlowLayoutControl flowLayout;
            // Any device that is not an encoder is looked up in the decoder list.
            if (device is UIEncoder)
            {
                flowLayout = this.flowLayoutControlEncoders;
            }
            else
            {
                flowLayout = this.flowLayoutControlDecoders;
            }
            // Only the list of the clicked device's type is walked, so a range never crosses
            // between encoders and decoders. The order used is the control's item order, which is
            // the on-screen order. An anchor that is not in that list (of the other type, or
            // removed) leaves the clicked tile alone as the range.
            UIDevice anchor = flowLayout.ItemsSource.Cast<object>().Contains(this.selectionRangeDeviceMarker) ? this.selectionRangeDeviceMarker : device;
            foreach (object o in flowLayout.ItemsSource)
            {
                var d = o as UIDevice;
                // A tile counts as an end of the range if it is the anchor or the clicked tile.
                // Everything from the first end through the second is selected. For example, with
                // items A B C D E, anchor B and clicked D, the count goes 1 at B, stays 1 at C and
                // becomes 2 at D, so B, C and D are selected and E is not. A tile that is both ends
                // counts twice, so a Shift click on the anchor selects that tile alone.
                bool isMarker = (d == anchor) || (d == device);
                markerCount += (d == anchor ? 1 : 0) + (d == device ? 1 : 0);
                if (isMarker || markerCount == 1)
                {
                    // Tiles are only ever selected here, never cleared, which is why Ctrl+Shift
                    // keeps the earlier selection and plain Shift clears it in the caller.
                    d.Selected = true;
                }
            }
        }

        private void OpenDetailsForMultipleDevices(IEnumerable<UIDevice> devices)
        {
            // Only accessible decoders whose role is Administrator or Installator are shown. If none qualify,
            // no window opens.
            var selectedDevices = devices.Where(d =>
                (d.Accessibility == DeviceAccessibility.Accessible)
                && (d.GetType() == typeof(UIDecoder))
                && (d.UserRole == UserRole.Administrator || d.UserRole == UserRole.Installator)
                );
            // The filtered sequence is copied into a concrete decoder list for the multi-decoder
            // view model.
            var selectedDecoders = new List<UIDecoder>();
            foreach (UIDevice d in selectedDevices)
            {
                var dd = d as UIDecoder;
                if (dd != null)
                {
                    selectedDecoders.Add(dd);
                }
            }
            if (selectedDecoders.Count > 0)
            {
                var vm = new UIMultiDecoderDetails(selectedDecoders);
                var w = new MultiDecoderPane
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    DataContext = vm
                };
                w.ShowDialog();
            }
        }

        private void OpenDetails(UIDevice device)
        {
            // Null or non-accessible devices are ignored silently, and a device that is neither
            // decoder nor encoder opens nothing.
            if ((device != null) && (device.Accessibility == DeviceAccessibility.Accessible))
            {
                var decoder = device as UIDecoder;
                var encoder = device as UIEncoder;
                if (decoder != null)
                {
                    OpenDecoderDetails(decoder);
                }
                else if (encoder != null)
                {
                    OpenEncoderDetails(encoder);
                }
            }
        }

        private void OpenDecoderDetails(UIDecoder decoder)
        {
            var w = new DecoderPane
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = decoder.CreateEditableSettings()
            };
            w.ShowDialog();
        }

        private void OpenEncoderDetails(UIEncoder encoder)
        {
            var w = new EncoderPane
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = encoder.CreateEditableSettings()
            };
            w.ShowDialog();
        }

        private void OnTimerEventWorker(object source, ElapsedEventArgs e)
        {
            // Invoke is synchronous, so the timer thread waits until OnTimerEvent returns,
            // including while any message box stays open.
            this.Dispatcher.Invoke(new Action<object, ElapsedEventArgs>(OnTimerEvent), source, e);
        }

        private void OnTimerEvent(object source, ElapsedEventArgs e)
        {
            // Only handle the event on the dispatcher thread
            if (Thread.CurrentThread != this.Dispatcher.Thread)
            {
                return;
            }

            if (this.persistServiceTimer != null)
            {
                // The timer is switched off during the check so further ticks do not stack up
                // while dialogs are open; it is switched back on at the end.
                this.persistServiceTimer.Enabled = false;
            }

            if (!IsServiceRunning())
            {
                // If the service can be started again, the user is told, the single-instance state
                // is cleared, a new process is launched from the application's own assembly path
                // and this instance shuts down.
                if (StartServiceIfNecessary())
                {
                    UIHelper.ShowMessage(App.LoadString("DialogTitle"), App.LoadString("ValtaNixNeedsRestart"), null, UIHelper.ImageSourceInfo, this);
                    App.CleanSingleInstance();
                    Process.Start(System.Windows.Application.ResourceAssembly.Location);
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    // If the service could not be started, the two localized strings are joined
                    // with a space and the application shuts down after the message.
                    var msg = App.LoadString("WinServiceNotRunning") + " " + App.LoadString("CloseValtaNix");
                    UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), msg, null, UIHelper.ImageSourceError, this);
                    System.Windows.Application.Current.Shutdown();
                }
            }

            if (this.persistServiceTimer != null)
            {
                this.persistServiceTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Checks for ValtaNix windows service and either starts it or asks permission to start it
        /// </summary>
        /// <returns>Whether the service is running upon exit</returns>
        private bool StartServiceIfNecessary()
        {
            bool running = false;
            using (var service = new ServiceController("ValtaNix.Service"))
            {
                // With checks disabled the service status is never read here, so the prompt and
                // the launcher are skipped.
                running = (this.disableServiceCheck || service.Status == ServiceControllerStatus.Running); // DRC-687 Windows 10 work around: Don't do service check if we detect the command line argument '/CL'
                if (!running)
                {
                    // Yes(0) / No(1) / Cancel(-1)
                    var commandButtons = new TaskWindowButtonData[] 
                    {
                        new TaskWindowButtonData(TaskWindowCommonButtonID.Yes, "Yes", "Start the windows service.", true, false),
                        new TaskWindowButtonData(TaskWindowCommonButtonID.No, "No", "Do not start the windows service.", false, true),
                    };
                    TaskWindowOptions options = default(TaskWindowOptions);
                    // Before InitializeComponent has run (the call from the constructor) the
                    // prompt has no owner; calls from the timer make it owned by this window.
                    if (this.IsInitialized)
                    {
                        options.Owner = this;
                    }
                    options.Title = App.LoadString("DialogTitle");
                    options.MainInstructions = App.LoadString("ServiceNeedsRestart");
                    options.Content = App.LoadString("ServiceNeedsRestartDetails");
                    options.CommandButtons = commandButtons;
                    options.MainIcon = UIHelper.ImageSourceInfo;
                    var result = UIHelper.ShowTaskMessage(options);
                    if (result == TaskWindowCommonButtonID.Yes)
                    {
                        try
                        {
                            Process process = new Process();
                            // The launcher is built beside ValtaNix.UI.exe.
                            process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValtaNix.Service.Launcher.exe");
                            // The launcher runs without a window; only its effect on the service
                            // status is checked afterwards.
                            process.StartInfo.CreateNoWindow = true;
                            process.StartInfo.UseShellExecute = true;   // Need to shell out to setup rights for starting NT services (http://msdn.microsoft.com/en-us/library/system.diagnostics.processstartinfo.useshellexecute.aspx)
                            process.Start();    // Starts "ValtaNix.Service.Launcher.exe" which starts "start ValtaNix.Service"

                            // Bounded for loop, exit as soon as possible
                            int totalWaitTimeInSeconds = 0;
                            // The status is read before each one-second sleep, and the loop ends
                            // after 11 passes at most: totalWaitTimeInSeconds reaches 11 and fails
                            // the <= 10 test. The sleep also runs after a successful read, so even
                            // success costs one second.
                            do
                            {
                                service.Refresh();
                                running = (service.Status == ServiceControllerStatus.Running);
                                Thread.Sleep(1000);
                                totalWaitTimeInSeconds += 1;
                            }
                            while (!running && totalWaitTimeInSeconds <= 10);
                        }
                        catch (Win32Exception)
                        {
                            // e.g. cancelled User Account Control (UAC) prompt
                        }
                    }
                }
            }
            {
                // Attempt to connect remotely once we are guaranteed that the interface will be available
                bool initialized = false;
                bool throwException = false;
                if (running)
                {
                    // Bounded for loop, exit as soon as possible
                    for (int remainingAttempts = 0; (!initialized) && remainingAttempts <= 10; remainingAttempts++)
                    {
                        try
                        {
                            initialized = DeviceControllerFactory.Initialize();
                        }
                        catch (System.Runtime.Remoting.RemotingException)
                        {
                            // A remoting failure counts only as a failed attempt; it is logged
                            // once after the loop rather than once per attempt.
                            throwException = true;
                        }

                        if (!initialized)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    if (throwException)
                    {
                        Log.Error("MainWindow.StartServiceIfNecessary Remoting exceptions caught while attempting to initialize DeviceController.");
                    }
                }
                if (running)
                {
                    // A running service whose controller never initialized still yields false, and
                    // the constructor then reports the service as not running.
                    return initialized;
                }
                return false;
            }
        }

        private bool IsSSDPServiceDisabled()
        {
            bool isDisabled = false;

            // WMI query for the Windows SSDP service; the service counts as disabled only when its
            // StartMode reads "Disabled", and false is returned if the query finds nothing.
            string query = "SELECT * FROM Win32_Service WHERE Name='ssdpsrv'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection services = searcher.Get();
            foreach (ManagementObject service in services)
            {
                if (service["StartMode"].ToString() == "Disabled")
                {
                    isDisabled = true;
                    break;
                }
            }

            return isDisabled;
        }

        /// <summary>
        /// Whether the ValtaNix service is running or not
        /// </summary>
        /// <returns>Whether the ValtaNix service is running or not</returns>
        private bool IsServiceRunning()
        {
            using (ServiceController service = new ServiceController("ValtaNix.Service"))
            {
                // Status is read once, with no refresh or waiting, and the controller is disposed
                // on return.
                return (service.Status == ServiceControllerStatus.Running);
            }
        }

        private void ProfileDnsResponse()
        {
            TimeSpan responseTime;
            NetworkHelper.ProfileDnsResponse(out responseTime);

            // Example: 0.7 seconds exceeds the 0.5 threshold and shows the slow-DNS warning; 0.3
            // seconds shows nothing.
            double dnsTime = (double)responseTime.TotalSeconds;
            if (dnsTime > 0.5)
            {
                string message = App.LoadString("SlowDnsResponseTime");
                string detailedMessage = App.LoadString("SlowDnsResponseTimeDetails");
                UIHelper.ShowMessage(App.LoadString("DialogTitle"), message, detailedMessage, UIHelper.ImageSourceWarning, this);
            }
        }

        private void SaveDevicesOrderedLists()
        {
            try
            {
                // Makes sure the data folders exist before the files are created.
                FileLocations.EnsureDataFilePathsExist();

                // encoders ordered list
                using (var sw = new StreamWriter(FileLocations.OrderedEncodersListFilePath, false))
                {
                    // One serial number is written per line, in the model's current order, which
                    // is the order saved for the next run; the second argument false makes each
                    // write replace the old file.
                    lock (model.SyncLockEncoders)
                    {
                        foreach (var d in this.model.Encoders)
                        {
                            sw.WriteLine(d.SerialNumber);
                        }
                    }
                }

                // decoders ordered list
                using (var sw = new StreamWriter(FileLocations.OrderedDecodersListFilePath, false))
                {
                    // Decoders are guarded by their own lock, separate from the encoder list's
                    // lock.
                    lock (model.SyncLockDecoders)
                    {
                        foreach (var d in this.model.Decoders)
                        {
                            sw.WriteLine(d.SerialNumber);
                        }
                    }
                }
            }
            catch (Exception emAll)
            {
                // Any failure is logged and swallowed, so closing continues on to terminate the
                // controller.
                Log.Error("Failed to save the devices ordered list", emAll);
            }
        }
    }
}
