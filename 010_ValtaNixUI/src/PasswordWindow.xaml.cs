using System;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Interaction logic for PasswordWindow.xaml: sets the application's admin password the first
    /// time, changes it later, and changes it on the accessible devices through the Model.
    /// </summary>
    internal partial class PasswordWindow : DXWindow
    {
        private const string AdminUserName = "admin";

        public PasswordWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets whether no password has been stored yet; the current password is then not asked.
        /// </summary>
        public bool IsFirstTime { get; set; }

        public UIModel Model { get; set; }

        /// <summary>
        /// Shows the outcome of a password change on devices in a message window.
        /// </summary>
        public static void ShowChangeResults(PasswordChangeResults results, Window owner)
        {
            if ((results & (PasswordChangeResults.FailedNoPermission | PasswordChangeResults.FailedUnknownError)) != 0)
            {
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("Password.ChangeFailed"), null, UIHelper.ImageSourceError, owner);
            }
            else if ((results & PasswordChangeResults.Unavailable) != 0)
            {
                UIHelper.ShowMessage(App.LoadString("DialogTitle"), App.LoadString("Password.DevicesUnavailable"), null, UIHelper.ImageSourceWarning, owner);
            }
            else
            {
                UIHelper.ShowMessage(App.LoadString("DialogTitle"), App.LoadString("Password.ChangeSucceeded"), null, UIHelper.ImageSourceInfo, owner);
            }
        }

        private void PasswordWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.textBlockInstruction.Text = App.LoadString(this.IsFirstTime ? "Password.SetFirstTime" : "Password.Change");
            this.stackPanelCurrentPassword.Visibility = this.IsFirstTime ? Visibility.Collapsed : Visibility.Visible;
            // The first time, the window is left only with a password set (MainWindow shows it again until one is stored).
            this.buttonCancel.Visibility = this.IsFirstTime ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            char[] currentPassword = this.IsFirstTime ? new char[0] : this.passwordBoxCurrent.Password.ToCharArray();
            char[] newPassword = this.passwordBoxNew.Password.ToCharArray();

            if (newPassword.Length == 0 || this.passwordBoxNew.Password != this.passwordBoxConfirm.Password)
            {
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("Password.Mismatch"), null, UIHelper.ImageSourceError, this);
                return;
            }

            if (!this.IsFirstTime)
            {
                using (UserCredentials stored = UserPersistedInfo.Load())
                {
                    if (stored == null || !stored.Password.SequenceEqual(currentPassword))
                    {
                        UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("Password.CurrentInvalid"), null, UIHelper.ImageSourceError, this);
                        return;
                    }
                }
            }

            SplashScreenControl.Show<IndeterminateProgressSplashScreen>();
            UIDevice[] devices;
            lock (this.Model.SyncLockDevices)
            {
                devices = this.Model.Devices.ToArray();
            }

            // The first time, devices still at their default password get the new one as well.
            PasswordChangeResults results = this.Model.ChangePasswordOnDevices(devices, ref currentPassword, ref newPassword, this.IsFirstTime, true);
            bool saved = UserPersistedInfo.Save(new UserCredentials(AdminUserName, newPassword));
            SplashScreenControl.Close();

            Array.Clear(currentPassword, 0, currentPassword.Length);
            Array.Clear(newPassword, 0, newPassword.Length);

            if (!saved)
            {
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("Password.SaveFailed"), null, UIHelper.ImageSourceError, this);
                return;
            }

            if (devices.Length > 0)
            {
                ShowChangeResults(results, this);
            }

            Close();
        }
    }
}
