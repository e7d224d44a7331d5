namespace ValtaNix.UI
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for TimeAdjustWindow.
    /// </summary>
    public partial class TimeAdjustWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeAdjustWindow" /> class.
        /// </summary>
        public TimeAdjustWindow()
        {
            InitializeComponent();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a UIMultiTimeAdjust; anything else makes uiObj null and the next
            // line throws.
            var uiObj = this.DataContext as UIMultiTimeAdjust;
            // Apply reports failures once for all devices rather than per device, and the window
            // stays open either way; only Cancel closes it.
            ValtaNix.Core.ResultCollection result = uiObj.Apply();
            if (result.IsFailurePresent())
            {
                var errorMessage = "ErrorOnSomeDevices";
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString(errorMessage), details: null, imageSource: UIHelper.ImageSourceError, owner: this);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Event

        private void RadioKeepCurrent_Click(object sender, RoutedEventArgs e)
        {
            var uiObj = this.DataContext as UIMultiTimeAdjust;
            uiObj.DateTimeOperation = TimeAdjustOperation.KeepCurrent;
            // Validation is run again because the combo box's IsEnabled follows the NTP radio
            // button, and the validator treats a disabled box as valid. Leaving the NTP option
            // clears a stale error, and choosing it flags an empty server name at once.
            comboBoxNTPServerName.DoValidate();
        }

        private void RadioSystem_Click(object sender, RoutedEventArgs e)
        {
            var uiObj = this.DataContext as UIMultiTimeAdjust;
            uiObj.DateTimeOperation = TimeAdjustOperation.System;
            comboBoxNTPServerName.DoValidate();
        }
        private void RadioUserDefined_Click(object sender, RoutedEventArgs e)
        {
            var uiObj = this.DataContext as UIMultiTimeAdjust;
            uiObj.DateTimeOperation = TimeAdjustOperation.UserDefined;
            comboBoxNTPServerName.DoValidate();
        }

        private void RadioEnableNTP_Click(object sender, RoutedEventArgs e)
        {
            var uiObj = this.DataContext as UIMultiTimeAdjust;
            uiObj.DateTimeOperation = TimeAdjustOperation.EnableNetworkTimeProtocolServer;
            comboBoxNTPServerName.DoValidate();
        }

        private void RadioDisableNTP_Click(object sender, RoutedEventArgs e)
        {
            var uiObj = this.DataContext as UIMultiTimeAdjust;
            uiObj.DateTimeOperation = TimeAdjustOperation.DisableNetworkTimeProtocolServer;
            comboBoxNTPServerName.DoValidate();
        }

        /// <summary>
        /// Callback to validate the NTP server name, which
        /// happens to be a DevExpress editable combobox.
        /// </summary>
        /// <param name="sender">The combo box being validated.</param>
        /// <param name="e">The validation arguments.</param>
        private void ValidateNTPServerName(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // A null value is validated too and counts as an empty server name.
            if (sender is DevExpress.Xpf.Editors.ComboBoxEdit)
            {
                var control = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
                var verifiedValue = e.Value as string;

                // This is strange because control.IsReadOnly do not reset the binding,
                // We grey out the combo box and cancel validation if the server is disabled.
                if (control.IsEnabled)
                {
                    // Text made only of whitespace counts as empty and fails as a critical error.
                    e.IsValid = !string.IsNullOrWhiteSpace(verifiedValue);
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                    e.ErrorContent = ValtaNix.UI.App.LoadString("EmptyValue");
                }
                else
                {
                    // A disabled box always passes, so an unused, empty server name never blocks
                    // Apply.
                    e.IsValid = true;
                }
            }
        }
        #endregion
    }
}
