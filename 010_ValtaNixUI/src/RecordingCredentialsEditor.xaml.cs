using System.Windows;
using DevExpress.Xpf.Core;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// Interaction logic for RecordingCredentialsEditor.xaml: takes the recording storage's user
    /// name and password into the extra data of its UIEditableSettings data context, to be sent
    /// with the next Apply.
    /// </summary>
    internal partial class RecordingCredentialsEditor : DXWindow
    {
        public RecordingCredentialsEditor()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var editableSettings = this.DataContext as UIEditableSettings;
            editableSettings.UiExtraData.ExtraData = new DeviceSettingsExtraData
            {
                RecordingUserName = this.textEditUserName.Text,
                RecordingPassword = this.passwordBox.Password
            };
            Close();
        }
    }
}
