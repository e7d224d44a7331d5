/*
 * Code-behind for a window that applies one failsafe media file through a UIMultiFailsafe held in
 * the DataContext. Browse lets the user pick a file, rejects files that are not local or that
 * exceed a byte limit, and stores the chosen path on the view model. Apply runs the Apply method
 * of the view model and shows one error dialog when any result failed. While the view model
 * reports an operation in progress, closing the window first asks for confirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using ValtaNix.Core;
using Microsoft.Win32;
using System.IO;

namespace ValtaNix.UI {
	/// <summary>
	/// Interaction logic for FailsafeWindow.xaml
	/// </summary>
    internal partial class FailsafeWindow : DXWindow {

        public FailsafeWindow() {
            InitializeComponent();
            // Hooked here so every attempt to close the window, including the title bar button,
            // passes through the confirmation check.
            Closing += FailsafeWindow_Closing;
        }

        void FailsafeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The DataContext must be a UIMultiFailsafe; for any other object the as cast gives
            // null and the next line throws.
            var multiFailsafe = (DataContext as UIMultiFailsafe);
            if (multiFailsafe.OperationInProgress)
            {
                var confirmCloseResult = UIHelper.ShowTaskMessage(new TaskWindowOptions
                                                                      {
                                                                          Owner = this,
                                                                          MainIcon = UIHelper.ImageSourceWarning,
                                                                          Title = App.LoadString("DialogTitle"),
                                                                          MainInstructions = App.LoadString("ApplyInProgress"),
                                                                          Content = App.LoadString("ApplyInProgressDetails"),
                                                                          CommandButtons = new []
                                                                              {
                                                                                  new TaskWindowButtonData(TaskWindowCommonButtonID.Yes, App.LoadString("CloseWindow"), App.LoadString("ApplyProgressContinues"), true, false),
                                                                                  new TaskWindowButtonData(TaskWindowCommonButtonID.No, App.LoadString("CancelCloseWindow"), null, false, true),
                                                                              }
                                                                      });

                // Only an explicit No cancels the close; Yes or any other result lets the window
                // close.
                if (confirmCloseResult == TaskWindowCommonButtonID.No)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// A successful apply shows nothing. Any failure in the returned result leads to a single
        /// summary dialog.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e) {

            UIMultiFailsafe uiMultiFailsafe = (DataContext as UIMultiFailsafe);

            var result = uiMultiFailsafe.Apply();

            if (result.IsFailurePresent())
            {
                // Only results from writing the resource over HTTP are checked for an invalid or
                // corrupt video.
                var fileTransferResults = result.Filter(ResultSource.HttpWriteResource);

                bool invalidVideoResult = false;
                foreach (Result fileTransferResult in fileTransferResults)
                {
                    if (fileTransferResult.Value == ResultValue.InvalidOrCorruptVideo)
                    {
                        // One such result is enough to replace the generic message for some
                        // devices with the invalid-image message and its fixed details text.
                        invalidVideoResult = true;
                        break;
                    }
                }

                var operationString = "ErrorOnSomeDevices";
                // These strings are resource keys resolved by App.LoadString. The exception is the
                // details, which arrive already built from the result.
                var detailsMessage = UIHelper.GetErrorMessageFromResult(result);

                if (invalidVideoResult)
                {
                    operationString = "Error.ImageFileInvalid";
                    detailsMessage = App.LoadString("Error.ImageFileInvalid.Details");
                }

                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString(operationString), detailsMessage, UIHelper.ImageSourceError, this);
            }

        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e) {

            var fileDialog = new OpenFileDialog();
            fileDialog.CheckPathExists = true;
            fileDialog.DereferenceLinks = true;
            fileDialog.Title = "Select failsafe file to upload";
            fileDialog.Filter = "Supported media files|*.mp4;*.jpg;*.jpeg;*.png" +
                                "|MPEG4 files|*.mp4" +
                                "|Image files (JPG, PNG)|*.jpg;*.jpeg;*.png" +
                                "|All Files|*.*";

            fileDialog.ValidateNames = true;
            fileDialog.DereferenceLinks = true;

            var showFileDialogResult = fileDialog.ShowDialog(this);

            // ShowDialog returns a nullable bool, and only true means a file was chosen.
            // Cancelling or closing the dialog leaves the current path unchanged.
            if (showFileDialogResult == true) {

                var uri = new Uri(fileDialog.FileName);

                var fileInfo = new FileInfo(fileDialog.FileName);

                // The path must parse as an absolute local file URI that is not UNC, so a share
                // path such as \\host\share\clip.mp4 is refused.
                if (!uri.IsFile || !uri.IsAbsoluteUri || !uri.IsLoopback || uri.IsUnc) {
                    UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"),
                        App.LoadString("Error.FileMustBeLocalToPC"),
                        null,
                        UIHelper.ImageSourceError,
                        this);
                    return;
                }

                // Files larger than this byte limit are refused with the not-enough-space message;
                // a file of exactly that size passes.
                if (fileInfo.Length > 3650722201) {
                    UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"),
                        App.LoadString("Error.NotEnoughSpaceOnDevice"),
                        null,
                        UIHelper.ImageSourceError,
                        this);
                    return;
                }

                UIMultiFailsafe uiMultiFailsafe = (DataContext as UIMultiFailsafe);
                // Only a file that passed both checks reaches the view model.
                uiMultiFailsafe.PathOfFileToUpload = fileDialog.FileName;
            }
        }
    }
}
