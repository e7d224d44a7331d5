/*
 * Collects an IPv4 address for a new device. While the user types, it rejects text that is
 * malformed or that matches a listed device that is not removed. On Add, it checks whether the
 * address is in use before accepting it. The validator reads Model.Devices under
 * Model.SyncLockDevices, so Model must be set before a well-formed address is validated.
 * ButtonAdd_Click reruns the validator, repeats the in-use check until it succeeds or the user
 * stops retrying, then closes; callers read Address afterwards.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;
using Matrox.Utilities;
using ValtaNix.Core;
using System;
using System.Net;
using System.Threading;
using System.Windows;

namespace ValtaNix.UI
{
    internal partial class AddDeviceDlg : DXWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddDeviceDlg"/> class.
        /// </summary>
        public AddDeviceDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the model for device lists, etc.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public UIModel Model { get; set; }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public IPAddress Address
        {
            get
            {
                return address;
            }
        }

        /// <summary>
        /// Text that the validator rejects, or that is no address, adds nothing and keeps the
        /// dialog open. Address is set only when the check succeeds, so after Cancel the dialog
        /// closes with Address still null.
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            IPAddress target;
            if (!textEditAddress.DoValidate() || !IPAddress.TryParse(textEditAddress.Text, out target))
                return;

            bool addressInUse;
            bool retry;

            // Each pass shows the progress splash only around the in-use check and closes it
            // before any message appears, so the splash never covers the prompt. A true result
            // stores the address and ends the loop; a false result offers Retry and Cancel, and
            // only Retry runs another pass.
            do
            {
                SplashScreenControl.Show<IndeterminateProgressSplashScreen>();
                addressInUse = IPAddressHelper.IsIPAddressInUse(target);
                SplashScreenControl.Close();

                if (addressInUse)
                {
                    address = target;
                    retry = false;
                }
                else  
                {
                    const string detail1 = "AddDevice.Retry.Details";
                    const string detail2 = "AddDevice.Cancel.Details";

                    TaskWindowCommonButtonID clickedButtonId = UIHelper.ShowTaskMessage(new TaskWindowOptions
                    {
                        Owner = this,
                        Title = App.LoadString("AddUnitErrorTitle"),
                        MainInstructions = App.LoadString("AddDevice.AddressDoesntAnswerPing"),
                        Content = string.Format(App.LoadString("AddDevice.AddressDoesntAnswerPingFormat"), target.ToString()),
                        MainIcon = UIHelper.ImageSourceError,
                        CommandButtons = new[] {
                            new TaskWindowButtonData(TaskWindowCommonButtonID.Retry, App.LoadString("AddDevice.Retry"), App.LoadString(detail1), true, false),
                            new TaskWindowButtonData(TaskWindowCommonButtonID.Cancel, App.LoadString("AddDevice.Cancel"), App.LoadString(detail2), false, true),
                        },
                    });

                    // Any button other than Retry ends the loop and closes the dialog.
                    retry = (clickedButtonId == TaskWindowCommonButtonID.Retry);
                }
            }
            while (retry);

            Close();
        }

        private void TextEditAddress_ValidateHandler(object sender, ValidationEventArgs e)
        {
            string host = e.Value as string;
            IPAddress ipAddress = null;
            // Empty or null text passes this handler without an error, but ButtonAdd_Click still
            // stops on it because IPAddress.TryParse fails on empty text.
            if (String.IsNullOrEmpty(host))
            {
                return;
            }

            // The helper's shape check, a successful parse and the InterNetwork family must all
            // hold, so IPv6 text that parses is still rejected with the format hint.
            bool decentHostname = IPAddressHelper.IsDecentIPv4Address(host) && IPAddress.TryParse(host, out ipAddress) && ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
            if (decentHostname)
            {
                // check if this already exists
                bool lockTaken = false;
                object syncLock = null;
                try
                {
                    // The lock object is kept in syncLock so Exit releases the same object Enter
                    // took, even if Model.SyncLockDevices were reassigned meanwhile. lockTaken
                    // stops Exit from releasing a lock that Enter never acquired.
                    Monitor.Enter(syncLock = Model.SyncLockDevices, ref lockTaken);
                    foreach (UIDevice device in Model.Devices)
                    {
                        // Removed devices are skipped, so their address can be added again. Equals
                        // compares address values.
                        if (device.Accessibility != DeviceAccessibility.Removed && device.IPAddress.Equals(ipAddress))
                        {
                            e.IsValid = false;
                            e.ErrorType = ErrorType.Critical;
                            e.ErrorContent = App.LoadString("DeviceExistsAtAddress");
                            // The first matching device is enough to fail validation.
                            break;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncLock);
                    }
                }
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Critical;
                e.ErrorContent = App.LoadString("IPAddressFormatHint");
            }
        }

        /// <summary>
        /// Written only by ButtonAdd_Click.
        /// </summary>
        private IPAddress address = null;
    }
}
