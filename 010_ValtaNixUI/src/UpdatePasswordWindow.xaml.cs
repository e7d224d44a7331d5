using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Interaction logic for UpdatePasswordWindow.xaml: sets the program's stored admin password
    /// (the one it calls the devices with) on the given devices through UIModel.ChangePasswordOnDevices.
    /// </summary>
    internal partial class UpdatePasswordWindow : DXWindow
    {
        public UpdatePasswordWindow()
        {
            InitializeComponent();
        }

        public IDeviceController DeviceController { get; set; }

        /// <summary>
        /// Gets or sets the devices whose password is changed.
        /// </summary>
        public IEnumerable<UIDevice> Devices { get; set; }

        public UIModel Model { get; set; }

        /// <summary>
        /// Gets or sets whether no device at all is accessible, so that nothing can be changed.
        /// </summary>
        public bool NoAccessibleDevice { get; set; }

        private void UpdatePasswordWindow_Loaded(object sender, RoutedEventArgs e)
        {
            bool nothingToChange = this.NoAccessibleDevice || !this.Devices.Any();
            this.textBlockInstruction.Text = App.LoadString(nothingToChange ? "Password.NoAccessibleDevice" : "Password.ChangeOnDevices");
            this.buttonOk.IsEnabled = !nothingToChange;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            char[] currentPassword = this.passwordBoxCurrent.Password.ToCharArray();
            char[] newPassword;
            using (UserCredentials stored = UserPersistedInfo.Load())
            {
                newPassword = (char[])stored.Password.Clone();
            }

            SplashScreenControl.Show<IndeterminateProgressSplashScreen>();
            // Devices that already answer to the stored password are left as they are.
            PasswordChangeResults results = this.Model.ChangePasswordOnDevices(this.Devices.ToList(), ref currentPassword, ref newPassword, true, true);
            SplashScreenControl.Close();

            Array.Clear(currentPassword, 0, currentPassword.Length);
            Array.Clear(newPassword, 0, newPassword.Length);

            PasswordWindow.ShowChangeResults(results, this);
            Close();
        }
    }
}
