/*
 * Code-behind for an encoder settings window. On load it takes an editable settings object from
 * its data context, then validates and coerces what the user types. InternalApply, called by both
 * the Apply and Start buttons, sends the settings to the encoder. Loading and unloading are
 * paired: each handler, property watcher and timer callback added in EncoderPane_Loaded is removed
 * in EncoderPane_Unloaded. Two flags, forceWindowShutdown (set when MustClose turns true) and
 * deviceRebootInProgress (set after a successful reboot), skip the unsaved-changes prompt when the
 * window closes. The frame size limits follow the HDMI input's video mode and are refreshed when
 * that mode changes and when the window is activated.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using DevExpress.XtraEditors.DXErrorProvider;

using Matrox.Utilities;

namespace ValtaNix.UI
{
    using Utilities = Matrox.Utilities;

    /// <summary>
    /// Interaction logic for EncoderPane.xaml
    /// </summary>
    /// ReSharper disable RedundantNameQualifier
    internal partial class EncoderPane
    {
        #region Constants

        /// <summary>
        /// Inclusive upper bound checked by EncoderBitRate_ValidateHandler; a typed rate above it
        /// is rejected.
        /// </summary>
        private const double MaximumEncoderBitRate = 25;   // Video bit rates are specified in Mbps (Yes, it's not Mib/s)
        /// <summary>
        /// Inclusive lower bound checked by EncoderBitRate_ValidateHandler; text that fails to
        /// parse becomes 0 and is rejected by this bound.
        /// </summary>
        private const double MinimumEncoderBitRate = 0.1;  // Video bit rates are specified in Mbps (Yes, it's not Mib/s)

        #endregion

        /// <summary>
        /// Shared logger for all instances of the pane.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(EncoderPane));
        /// <summary>
        /// Ticks every 1000 ms on a thread-pool thread, not the UI thread, which is why its handler
        /// marshals through the Dispatcher. It runs only between Loaded and Unloaded.
        /// </summary>
        private System.Timers.Timer delayedRecordingTimer = new System.Timers.Timer(1000);

        /// <summary>
        /// Characters rejected in the recording filename prefix, checked with IndexOfAny.
        /// </summary>
        private static char[] invalidPathChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
        /// <summary>
        /// Setting this to true while the window is visible force-closes it and every window it
        /// owns, through OnMustCloseChanged. It defaults to false.
        /// </summary>
        private static readonly DependencyProperty MustCloseProperty = DependencyProperty.Register("MustClose", typeof(bool), typeof(EncoderPane), new PropertyMetadata(false, OnMustCloseChanged));
        /// <summary>
        /// Recomputed every second by DelayedRecordingTimer_Elapsed. It is true only while a
        /// delayed recording is enabled and its scheduled end has passed on the device clock.
        /// </summary>
        private static readonly DependencyProperty DelayedRecordingIntervalIsOverProperty = DependencyProperty.Register("DelayedRecordingIntervalIsOver", typeof(bool), typeof(EncoderPane));

        /// <summary>
        /// Taken from the working settings' device in EncoderPane_Loaded. It stays null before
        /// that, which is why the validators and video-mode handlers check it.
        /// </summary>
        private UIEncoder encoder;
        /// <summary>
        /// The data context cast on load; most handlers assume it is set and do not check for null.
        /// </summary>
        private UIEditableSettings editableSettings;
        /// <summary>
        /// Set only by OnMustCloseChanged so that EncoderPane_Closing neither prompts about unsaved
        /// changes nor lets the user cancel the close.
        /// </summary>
        private bool forceWindowShutdown;
        /// <summary>
        /// Set after a successful reboot request so the close that follows skips the
        /// unsaved-changes prompt.
        /// </summary>
        private bool deviceRebootInProgress;
        /// <summary>
        /// Lazily cached answer for IsInDesignModeStatic, shared by every instance; null means not
        /// yet computed.
        /// </summary>
        private static bool? isInDesignMode;

        /// <summary>
        /// Wires the lifetime and interaction handlers; the data context is not read until Loaded,
        /// because it may not be assigned yet at construction.
        /// </summary>
        public EncoderPane()
        {
            this.InitializeComponent();
            this.Loaded += this.EncoderPane_Loaded;
            this.Unloaded += this.EncoderPane_Unloaded;
            this.MouseLeftButtonUp += this.EncoderPane_MouseUp;
            this.Closing += this.EncoderPane_Closing;
        }

        public bool MustClose
        {
            get { return (bool)this.GetValue(EncoderPane.MustCloseProperty); }
            set { this.SetValue(EncoderPane.MustCloseProperty, value); }
        }

        public bool DelayedRecordingIntervalIsOver
        {
            get { return (bool)this.GetValue(EncoderPane.DelayedRecordingIntervalIsOverProperty); }
            set { this.SetValue(EncoderPane.DelayedRecordingIntervalIsOverProperty, value); }
        }

        /// <summary>
        /// Acts only on a change to true while the window is visible; a change back to false, or a
        /// hidden window, does nothing.
        /// </summary>
        private static void OnMustCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as EncoderPane;
            if ((bool)e.NewValue && editor != null && editor.IsVisible)
            {
                // Raised before Close so that EncoderPane_Closing skips the dirty-settings prompt
                // and cannot cancel.
                editor.forceWindowShutdown = true;
                // The owner is captured before closing so the message below still has a parent
                // after this window is gone.
                var parent = editor.Owner;

                // Owned windows, such as the credentials dialog, are closed first so none is left
                // open without its owner.
                foreach (var w in editor.OwnedWindows)
                {
                    (w as Window).Close();
                }

                // WPF's Close throws InvalidOperationException when the window is already closing,
                // so that case is ignored here.
                try
                {
                    editor.Close();
                }
                catch (InvalidOperationException)
                {
                }

                UIHelper.ShowMessage(App.LoadString("DialogTitle"), App.LoadString("EncoderLost"), App.LoadString("DetailsClosed"), UIHelper.ImageSourceInfo, parent);
            }
        }

        private void DelayedRecordingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer fires off the UI thread, and the settings and dependency property here
            // belong to the UI thread, so the work is done synchronously through the Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                var s = this.editableSettings.UiWorkingSettings as UIEncoderSettings;
                // The end of the delayed recording is its start time plus its duration.
                var startTime = s.RecordingDelayedStartTime + s.RecordingDelayedDuration.TimeSpan;
                // Drops the seconds. For example, a start of 10:00:30 plus a duration of one hour
                // gives 11:00:30, which becomes 11:00:00, so the flag turns true once the device
                // clock passes 11:00:00.
                startTime = startTime - TimeSpan.FromSeconds(startTime.Second);

                this.DelayedRecordingIntervalIsOver = s.RecordingEnable && s.RecordingIsDelayed && startTime < s.Encoder.DeviceTime.DateTime;
            }));
        }

        private void EncoderPane_Loaded(object sender, RoutedEventArgs e)
        {
            // The data context must be a UIEditableSettings whose working settings are
            // UIEncoderSettings for a UIEncoder; otherwise the lines below throw.
            this.editableSettings = this.DataContext as UIEditableSettings;
            this.encoder = this.editableSettings.UiWorkingSettings.UIDevice as UIEncoder;
            var settings = this.editableSettings.UiWorkingSettings as UIEncoderSettings;
            // Lets the settings react when the encoder model's list of RS-232 targets changes; the
            // subscription is removed in EncoderPane_Unloaded.
            this.encoder.UiModel.UIRS232Targets.CollectionChanged += settings.UIRS232DecoderTargets_CollectionChanged;

            // Watches the input video mode so that the frame size limits follow it. TypeDescriptor
            // value-changed handlers keep the target referenced until they are removed, hence the
            // matching RemoveValueChanged on unload.
            TypeDescriptor.GetProperties(this.encoder.UiEncoderInfo)["HdmiInVideoMode"].AddValueChanged(this.encoder.UiEncoderInfo, this.OnHdmiInVideoModeChanged);

            // Width and Height are watched so that a resize keeps the window on the virtual
            // screen.
            TypeDescriptor.GetProperties(this)["Width"].AddValueChanged(this, this.OnWindowSizeChanged);
            TypeDescriptor.GetProperties(this)["Height"].AddValueChanged(this, this.OnWindowSizeChanged);

            // Restores the saved window size and dock layout, which EncoderPane_Closing writes
            // back to the same file.
            Matrox.Utilities.DockWindowSizeAndLayout.Restore(this, this.settingsDockLayoutManager, FileLocations.EncoderSettingsWindowLayoutFilePath);

            // Puts keyboard focus on the first focusable control.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

            // Attaching the handler here and detaching it on unload keeps the single timer from
            // collecting duplicate handlers when the window is loaded again.
            this.delayedRecordingTimer.Elapsed += this.DelayedRecordingTimer_Elapsed;
            this.delayedRecordingTimer.Start();
        }

        private void EncoderPane_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the timer before detaching so no further ticks reach the Dispatcher for an
            // unloaded window.
            this.delayedRecordingTimer.Stop();
            this.delayedRecordingTimer.Elapsed -= this.DelayedRecordingTimer_Elapsed;

            TypeDescriptor.GetProperties(this.encoder.UiEncoderInfo)["HdmiInVideoMode"].RemoveValueChanged(this.encoder.UiEncoderInfo, this.OnHdmiInVideoModeChanged);

            TypeDescriptor.GetProperties(this)["Width"].RemoveValueChanged(this, this.OnWindowSizeChanged);
            TypeDescriptor.GetProperties(this)["Height"].RemoveValueChanged(this, this.OnWindowSizeChanged);
            var settings = this.editableSettings.UiWorkingSettings as UIEncoderSettings;
            this.encoder.UiModel.UIRS232Targets.CollectionChanged -= settings.UIRS232DecoderTargets_CollectionChanged;
        }

        private void EncoderPane_Closing(object sender, CancelEventArgs e)
        {
            // Prompts only when there are unapplied edits and the close was not caused by a reboot
            // or by MustClose.
            if (this.editableSettings.IsDirty && !this.deviceRebootInProgress && !this.forceWindowShutdown)
            {
                var buttons = new TaskWindowButtonData[2];
                buttons[0] = new TaskWindowButtonData(TaskWindowCommonButtonID.Yes, App.LoadString("Settings.CloseWindow"), App.LoadString("ChangesLost"), true, false);
                buttons[1] = new TaskWindowButtonData(TaskWindowCommonButtonID.No, App.LoadString("Settings.CancelCloseWindow"), App.LoadString("ChangesKept"), false, true);

                TaskWindowOptions options = default(TaskWindowOptions);
                options.Owner = this;
                options.Title = App.LoadString("DialogTitle");
                options.MainInstructions = App.LoadString("EncoderSettingsNotApplied");
                options.Content = App.LoadString("SettingsNotAppliedDetails");
                options.CommandButtons = buttons;
                options.MainIcon = UIHelper.ImageSourceInfo;
                TaskWindowCommonButtonID clickedButtonId = UIHelper.ShowTaskMessage(options);
                // Choosing the keep-changes button cancels the close; a forced shutdown never
                // cancels.
                if (clickedButtonId == TaskWindowCommonButtonID.No && !this.forceWindowShutdown)
                {
                    e.Cancel = true;
                }

                // Release changes for garbage collection.
                if (!e.Cancel)
                {
                    // Once the close goes ahead, the encoder's link to the edited settings is
                    // cleared.
                    encoder.EditableSettings = null;
                }
            }

            if (!e.Cancel)
            {
                // The layout is saved on every close that is not cancelled, including forced ones.
                Utilities.DockWindowSizeAndLayout.Save(this.settingsDockLayoutManager, FileLocations.EncoderSettingsWindowLayoutFilePath, this.Width, this.Height);
            }
        }

        private void EncoderPane_MouseUp(object sender, EventArgs e)
        {
            this.EnsureVisibility();
        }

        private void OnWindowSizeChanged(object sender, EventArgs e)
        {
            this.EnsureVisibility();
        }

        private void OnRS232EnableModeChanged(object sender, EventArgs e)
        {
            // The combo may not exist yet if this event fires before that element is created.
            // Revalidation is needed because RS232Target_ValidateHandler's result depends on the
            // enable mode.
            if (this.comboRS232Decoder != null)
            {
                this.comboRS232Decoder.DoValidate();
            }
        }

        /// <summary>
        /// Pulls the window back inside the bounding rectangle of all monitors. The left, bottom
        /// and right edges are corrected, in that order.
        /// </summary>
        private void EnsureVisibility()
        {
            var screenOriginX = SystemParameters.VirtualScreenLeft;
            var screenOriginY = SystemParameters.VirtualScreenTop;
            var screenWidth = SystemParameters.VirtualScreenWidth;
            var screenHeight = SystemParameters.VirtualScreenHeight;

            if (this.Left < screenOriginX)
            {
                this.Left = screenOriginX;
            }

            // Moves the window up so its bottom sits on the virtual screen's bottom edge; the
            // height is unchanged.
            if (this.Top + this.Height > screenOriginY + screenHeight)
            {
                this.Top = screenOriginY + screenHeight - this.Height;
            }

            if (this.Left + this.Width > screenOriginX + screenWidth)
            {
                // For example, with a virtual screen starting at 0 that is 1920 wide, an 800-wide
                // window at Left 1500 is moved to 1120.
                this.Left = screenOriginX + screenWidth - this.Width;
            }
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Hit-testing is turned off so a second click cannot start another apply while this
            // one runs on the UI thread.
            var button = e.OriginalSource as Button;
            button.IsHitTestVisible = false;

            SplashScreenControl.Show<IndeterminateProgressSplashScreen>();

            // The Start action is set on the live settings, so InternalApply sends it along
            // with any edited values.
            var editorSettingsData = this.editableSettings.UiWorkingSettings.CoreDeviceSettings as ValtaNix.Core.EncoderSettingsData;

            // The action is written into the working settings that InternalApply clones.
            // InternalApply turns it back into Stop when a delayed recording is configured but not
            // yet in progress.
            editorSettingsData.Action = ValtaNix.Core.StreamAction.Start;

            this.InternalApply();

            SplashScreenControl.Close();

            button.IsHitTestVisible = true;
            e.Handled = true;
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            SplashScreenControl.Show<IndeterminateProgressSplashScreen>();

            var button = e.OriginalSource as Button;
            button.IsHitTestVisible = false;

            // Stop is sent on a copy of the encoder's current applied settings, not the working
            // ones, so pending edits are not applied along with it.
            var updatedSettings = this.encoder.UiEncoderSettings.CoreEncoderSettings.DeepClone() as ValtaNix.Core.EncoderSettingsData;

            updatedSettings.Action = ValtaNix.Core.StreamAction.Stop;

            var stopResults = this.encoder.Apply(updatedSettings, editableSettings.UiExtraData.ExtraData);
            // Only results whose source is Stop decide whether the failure message is shown.
            var setResult = stopResults.Filter(ValtaNix.Core.ResultSource.Stop);

            SplashScreenControl.Close();

            if (setResult.IsFailurePresent())
            {
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("StopFailed"), UIHelper.GetErrorMessageFromResult(setResult), UIHelper.ImageSourceWarning, this);
            }

            button.IsHitTestVisible = true;
            e.Handled = true;
        }

        private void RebootButton_Click(object sender, RoutedEventArgs e)
        {
            var buttons = new TaskWindowButtonData[2];
            buttons[0] = new TaskWindowButtonData(TaskWindowCommonButtonID.Ok, App.LoadString("Reboot.RebootNow"), null, true, false);
            buttons[1] = new TaskWindowButtonData(TaskWindowCommonButtonID.Cancel, App.LoadString("Reboot.Cancel"), null, false, true);

            TaskWindowOptions options = default(TaskWindowOptions);
            options.Owner = this;
            options.Title = App.LoadString("DialogTitle");
            options.MainInstructions = App.LoadString("Reboot.ConfirmOneDevice");
            // The dirty variant of the content text warns that unapplied edits are involved.
            if (this.editableSettings.IsDirty)
            {
                options.Content = App.LoadString("Reboot.ConsequencesPageDirty");
            }
            else
            {
                options.Content = App.LoadString("Reboot.Consequences");
            }

            options.CommandButtons = buttons;
            options.MainIcon = UIHelper.ImageSourceWarning;
            TaskWindowCommonButtonID clickedButtonId = UIHelper.ShowTaskMessage(options);
            if (clickedButtonId == TaskWindowCommonButtonID.Ok)
            {
                // Trigger the reboot operation.
                SplashScreenControl.Show<IndeterminateProgressSplashScreen>();

                var rebootResult = this.encoder.Reboot();

                SplashScreenControl.Close();

                if (rebootResult.IsSuccess)
                {
                    // Set before Close so that EncoderPane_Closing does not ask about unsaved
                    // edits after a reboot was accepted.
                    this.deviceRebootInProgress = true;
                    this.Close();
                }
                else
                {
                    // On failure the window stays open with the edits intact.
                    UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("RebootFailed"), UIHelper.GetErrorMessageFromResult(rebootResult), UIHelper.ImageSourceWarning, this);
                }
            }

            e.Handled = true;
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            SplashScreenControl.Show<IndeterminateProgressSplashScreen>();

            this.InternalApply();

            SplashScreenControl.Close();

            e.Handled = true;
        }

        /// <summary>
        /// Sends the working settings to the encoder in one Apply call and interprets the grouped
        /// results. It updates the UI copy on full success, shows one error message chosen by
        /// priority, and closes the window after a successful network change. Callers show the
        /// progress splash first, which this method closes before any message appears.
        /// </summary>
        private ValtaNix.Core.ResultCollection InternalApply()
        {
            #region Check for IP conflicts

            // Refuses to apply a changed static address that is not the device's current one when
            // another host already answers on it. No Apply call is made in that case, and a single
            // validation failure is returned.
            if (this.editableSettings.IsNetworkSettingsDirty && this.editableSettings.UiWorkingSettings.UseStaticIp && !this.editableSettings.IsWorkingIPAddressCurrent() && IPAddressHelper.IsIPAddressInUse(this.editableSettings.UiWorkingSettings.Ipv4Address))
            {
                // Closes the caller's splash so the error message is not hidden behind it.
                SplashScreenControl.Close();
                UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("ApplyFailed"), App.LoadString("IPInUse"), UIHelper.ImageSourceError, this);

                return new ValtaNix.Core.ResultCollection(new ValtaNix.Core.Result(ValtaNix.Core.ResultValue.Fail, ValtaNix.Core.ResultSource.ApplyPass1ValidationError));
            }
            #endregion

            // Captured before Apply, because a successful apply may clear the dirty state that the
            // close decision at the end depends on.
            var validateNetwork = this.editableSettings.IsNetworkSettingsDirty;

            var editableSettingsData = this.editableSettings.UiWorkingSettings.CoreDeviceSettings as ValtaNix.Core.EncoderSettingsData;

            // A delayed recording that is not yet running is sent with a Stop action so the
            // device does not start streaming at once.
            if (editableSettingsData.Recording.Enable && editableSettingsData.Recording.IsDelayed && !this.encoder.UiEncoderInfo.DelayedRecordingInProgress)
            {
                // This write goes to the working settings themselves, before they are cloned.
                editableSettingsData.Action = ValtaNix.Core.StreamAction.Stop;
            }

            // Set a flag so the UI layer will not modify some properties within the settings object
            // as it is being applied.
            this.editableSettings.ApplyInProgress = true;

            // Perform an apply on the settings that are supplied.
            var workingSettings = editableSettingsData.DeepClone() as ValtaNix.Core.EncoderSettingsData;

            // The clone is applied so the working settings the user is editing are not changed by
            // the apply itself.
            var results = this.encoder.Apply(workingSettings, this.editableSettings.UiExtraData.ExtraData);

            // Reset the extra data dictionary so its values won't be applied again
            if (results.Filter(ValtaNix.Core.ResultSource.ApplyPass2PreReboot, ValtaNix.Core.ResultSource.ApplyPass2PostReboot).IsCompleteSuccess())
                this.editableSettings.UiExtraData.ResetExtraData();

            // Results from the first pass are left out; success of the apply is judged on the
            // remaining passes only.
            var successfullyApplied = results.FilterOut(ValtaNix.Core.ResultSource.ApplyPass1);
            var isApplySuccess = successfullyApplied.IsCompleteSuccess();
            // A partial failure needs at least one remaining result and at least one failure among
            // them. For example, two results with one failure gives true, while no results at all
            // gives false.
            var partialApplyFailure = successfullyApplied.Count > 0 && successfullyApplied.IsFailurePresent();
            this.editableSettings.PartialApply = partialApplyFailure;

            // If the apply was fully successful, the UI will be updated to match the settings in the applied output coreSettings.
            if (isApplySuccess)
            {
                // A second clone is pushed into the UI, so the object that was applied is not
                // shared with the editable settings.
                var clonedSettings = workingSettings.DeepClone() as ValtaNix.Core.EncoderSettingsData;
                this.editableSettings.UpdateDeviceSettings(clonedSettings);
            }

            // indicate the apply is complete.
            this.editableSettings.ApplyInProgress = false;

            // Check the results and show an appropriate error message.
            if (!results.IsCompleteSuccess())
            {
                SplashScreenControl.Close();

                // This becomes true only when the remaining passes all succeeded and every
                // first-pass result is EncoderInputNotReady; the loop stops at the first result
                // that differs. With no first-pass results it stays true.
                bool inputUnreadyIssue = false;
                if (isApplySuccess)
                {
                    inputUnreadyIssue = true;
                    var pass1Results = results.Filter(ValtaNix.Core.ResultSource.ApplyPass1);

                    foreach (var res in pass1Results)
                    {
                        inputUnreadyIssue = res.Value == ValtaNix.Core.ResultValue.EncoderInputNotReady;
                        if (!inputUnreadyIssue) break;
                    }
                }

                {
                    var pass1Errors = new List<ValtaNix.Core.ResultSource> { ValtaNix.Core.ResultSource.ApplyPass1, ValtaNix.Core.ResultSource.ApplyPass2PreReboot };
                    var lowLevelErrors = new List<ValtaNix.Core.ResultSource> { ValtaNix.Core.ResultSource.LowLevelApi };
                    // Uses the two-list Filter overload with the first-pass and pre-reboot sources
                    // and the low-level source.
                    var errors = results.Filter(pass1Errors, lowLevelErrors);

                    bool recordingPathIssue = false;
                    bool outputDirectoryErrorIssue = false;
                    foreach (var res in errors)
                    {
                        if (!res.IsSuccess)
                        {
                            // Any failed first-pass result is reported as an invalid recording
                            // path.
                            if (res.Source == ValtaNix.Core.ResultSource.ApplyPass1)
                                recordingPathIssue = true;

                            // Any failed pre-reboot result is reported as invalid recording
                            // storage.
                            if (res.Source == ValtaNix.Core.ResultSource.ApplyPass2PreReboot)
                                outputDirectoryErrorIssue = true;
                        }
                    }

                    bool rs232WaitForDecoderTargetReadyStateFailure = false;
                    var failureLevels = new List<ValtaNix.Core.ResultSource> { ValtaNix.Core.ResultSource.Encoder_Rs232 };
                    errors = results.Filter(pass1Errors, failureLevels);
                    foreach (var res in errors)
                    {
                        // The inner result is cast to LowLevelResult for every failed result in
                        // this filtered set, so those results must carry one.
                        if (!res.IsSuccess
                            && ((ValtaNix.Core.LowLevelResult)res.InnerResult).Error == ValtaNix.Core.LowLevelErrorCode.Rs232WaitForDecoderTargetReadyStateFailure)
                            rs232WaitForDecoderTargetReadyStateFailure = true;
                    }

                    // The first matching case wins, in this order: no input, recording path,
                    // storage, RS-232 decoder not ready, started-but-failed, partial failure.
                    // Otherwise the generic apply failure is shown.
                    string errorMessageKey = "ApplyFailed";
                    if (inputUnreadyIssue)
                    {
                        errorMessageKey = "ApplySucceededButStartFailedBecauseNoInputDetected";
                    }
                    else if (recordingPathIssue)
                    {
                        errorMessageKey = "ApplySucceededUnableToStartRecordingDueToInvalidPath";
                    }
                    else if (outputDirectoryErrorIssue)
                    {
                        errorMessageKey = "ApplyRecordingStorageInvalid";
                    }
                    else if (rs232WaitForDecoderTargetReadyStateFailure)
                    {
                        errorMessageKey = "RS232ApplyFailedDecoderNotReady";
                    }
                    else if (isApplySuccess)
                    {
                        errorMessageKey = "ApplySucceededButStartFailed";
                    }
                    else if (partialApplyFailure)
                    {
                        errorMessageKey = "PartialApplyFailureSettingsThatFailedWereReset";
                    }

                    UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString(errorMessageKey), UIHelper.GetErrorMessageFromResult(results), UIHelper.ImageSourceWarning, this);

                }
            }

            // If the network settings were changed, close the window so the settings will be refreshed from the
            // encoder itself.
            if (validateNetwork)
            {
                // After a successful network change the window closes so that it is reopened with
                // settings read back from the device; a failed network apply keeps it open.
                if (isApplySuccess)
                    this.Close();
            }

            return results;
        }

        private void OnHdmiInVideoModeChanged(object sender, EventArgs e)
        {
            // The sender is the encoder's info object, not the encoder.
            var encoder = this.encoder;

            if (encoder != null)
            {
                // Both the mode and whether a signal is present are passed; without a signal the
                // defaults are used.
                this.UpdateFrameSizeMaxValues(encoder.UiEncoderInfo.HdmiInVideoMode, encoder.UiEncoderInfo.HdmiInVideoPresent);
            }
            else
            {
                this.UpdateFrameSizeMaxValues(null, false);
            }

            // If the window is visible and the user has their custom size setting applied,
            // revalidate the aspect of both (so that if the sizes end up out of bounds
            // and clamped to the new min/max, the aspect will match).
            if (this.IsVisible)
            {
                if (this.checkEncodeCustomVideoSize.IsChecked == true)
                {
                    this.spinFrameSizeWidth.DoValidate();
                    this.spinFrameSizeHeight.DoValidate();
                }
            }
        }

        /// <summary>
        /// Refreshes the frame size limits each time the window is activated, in case the input
        /// changed while it was in the background.
        /// </summary>
        private void EncoderPane_Activated(object sender, System.EventArgs e)
        {
            if (this.encoder != null)
            {
                this.UpdateFrameSizeMaxValues(this.encoder.UiEncoderInfo.HdmiInVideoMode, this.encoder.UiEncoderInfo.HdmiInVideoPresent);
            }
            else
            {
                this.UpdateFrameSizeMaxValues(null, false);
            }
        }

        private void SettingsChanged_DismissClicked(object sender, MouseButtonEventArgs e)
        {
            // Only hides the notice that the master settings changed; the working edits are kept.
            this.editableSettings.IsMasterSettingsChanged = false;
            e.Handled = true;
        }

        private void SettingsChanged_UpdateClicked(object sender, RoutedEventArgs e)
        {
            // Replaces the working edits with the master settings.
            this.editableSettings.UpdateWorkingWithMasterSettings();
            e.Handled = true;
        }

        #region Validation

        private void ValidateAsIpAddress(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // The format check runs first. Its error content is set even when the value is valid,
            // and is replaced below if the host-part check fails.
            e.IsValid = IPAddressHelper.IsDecentIPv4Address(e.Value as string);
            e.ErrorType = ErrorType.Critical;
            e.ErrorContent = App.LoadString("IPAddressFormatHint");

            if (e.IsValid && this.editableSettings != null)
            {
                var settings = this.editableSettings.UiWorkingSettings as UIEncoderSettings;

                // The host-part check applies only to the device address field, and only once its
                // subnet mask parses.
                if (e.Source == this.textEditAddress) // Check the host part cannot be all 1's or all 0's.
                {
                    IPAddress address = null;
                    IPAddress subnet = null;
                    if (IPAddress.TryParse(e.Value as string, out address) && IPAddress.TryParse(settings.Ipv4SubnetMask, out subnet))
                    {
                        uint addressValue = IPAddressHelper.IPAddressToValue(address);
                        uint subnetValue = IPAddressHelper.IPAddressToValue(subnet);

                        uint hostField = addressValue & ~subnetValue;
                        if ((hostField == 0) || (hostField == ~subnetValue))
                        {
                            e.IsValid = false;
                            e.ErrorContent = App.LoadString("IPAddressReservedHint");
                            return;
                        }
                    }
                }
            }
        }

        private void ValidateStreamAddressPath(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            var text = e.Value as string;
            var valid = true;

            // A null value passes.
            if (text != null)
            {
                // More than 98 characters is rejected with the length hint before the characters
                // are checked.
                if (text.Length > 98)
                {
                    e.IsValid = false;
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = App.LoadString("RTSPStreamAddressLengthHint");
                    return;
                }

                foreach (var c in text)
                {
                    // Any character that is not a letter or digit, including '/', '-' and '_',
                    // fails the path.
                    if (!char.IsLetterOrDigit(c))
                    {
                        valid = false;
                        break;
                    }
                }
            }

            // The hint is attached in both outcomes; it is what is shown when valid is false.
            e.IsValid = valid;
            e.ErrorType = ErrorType.Critical;
            e.ErrorContent = App.LoadString("RTSPStreamAddressPathHint");
        }

        private void ValidateFrameSizeWidth(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value != null)
            {
                UInt32 w = 0;

                // Same minimum as UpdateFrameSizeMaxValues gives the width spin editor.
                var minWidth = (UInt32)128;

                var maxWidth = (UInt32)1920;
                if (this.encoder != null
                    && this.encoder.UiEncoderInfo.HdmiInVideoMode != null
                    && this.encoder.UiEncoderInfo.HdmiInVideoMode.FrameSize != null)
                {
                    var inputWidth = (UInt32)this.encoder.UiEncoderInfo.HdmiInVideoMode.FrameSize.Width;
                    // An input width below the minimum is ignored and the 1920 default upper bound
                    // is kept.
                    if (inputWidth >= minWidth)
                    {
                        maxWidth = inputWidth;
                    }
                }

                // Text that fails to parse leaves w at 0, which falls below the minimum and gets
                // the limit message.
                UInt32.TryParse(e.Value.ToString(), out w);
                if (w >= minWidth && w <= maxWidth)
                {
                    // These are the nearest multiples of 16 around the value, shown in the hint.
                    // For example, 1000 gives 992 and 1008 and is invalid, while 1008 is valid.
                    var w1 = (w / 16) * 16;
                    var w2 = w1 + 16;

                    e.IsValid = (w % 16 == 0);
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = string.Format(App.LoadString("FrameSizeWidthMultipleFormat"), w1, w2);
                }
                else
                {
                    e.IsValid = false;
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = string.Format(App.LoadString("FrameSizeWidthLimitFormat"), minWidth, maxWidth);
                }
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Critical;
                e.ErrorContent = App.LoadString("InvalidData");
            }
        }

        private void ValidateFrameSizeHeight(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value != null)
            {
                UInt32 w = 0;

                // Same minimum as UpdateFrameSizeMaxValues gives the height spin editor.
                var minHeight = (UInt32)96;

                var maxHeight = (UInt32)1200;
                if (this.encoder != null
                    && this.encoder.UiEncoderInfo.HdmiInVideoMode != null
                    && this.encoder.UiEncoderInfo.HdmiInVideoMode.FrameSize != null)
                {
                    var inputHeight = (UInt32)this.encoder.UiEncoderInfo.HdmiInVideoMode.FrameSize.Height;
                    // An input height below the minimum is ignored and the 1200 default upper
                    // bound is kept.
                    if (inputHeight >= minHeight)
                    {
                        maxHeight = inputHeight;
                    }
                }

                UInt32.TryParse(e.Value.ToString(), out w);
                if (w >= minHeight && w <= maxHeight)
                {
                    // These are the even neighbours shown in the hint. For example, 721 gives 720
                    // and 722 and is invalid; any even value in range passes.
                    var w1 = (w / 2) * 2;
                    var w2 = w1 + 2;

                    e.IsValid = (w % 2 == 0);
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = string.Format(App.LoadString("FrameSizeHeightMultipleFormat"), w1, w2);
                }
                else
                {
                    e.IsValid = false;
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = string.Format(App.LoadString("FrameSizeHeightLimitFormat"), minHeight, maxHeight);
                }
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Critical;
                e.ErrorContent = App.LoadString("InvalidData");
            }
        }

        private void ValidateMulticastIpAddress(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // This flag is cleared only once the text has passed both the format check and
            // IPAddress.TryParse. If it is still set at the end, the text is reported as badly
            // formatted.
            var validRange = true;

            if (IPAddressHelper.IsDecentIPv4Address(e.Value as string))
            {
                var succeeded = false;
                IPAddress receivedIp;
                succeeded = IPAddress.TryParse(e.Value as string, out receivedIp);

                if (succeeded)
                {
                    var minMulticastIpAddress = "224.0.0.0";
                    var maxMulticastIpAddress = "239.255.255.255";

                    validRange = false;

                    if (!IPAddressHelper.IsGreaterOrEqual(receivedIp, IPAddress.Parse(minMulticastIpAddress)) ||
                        !IPAddressHelper.IsLowerOrEqual(receivedIp, IPAddress.Parse(maxMulticastIpAddress)))
                    {
                        e.IsValid = false;
                        e.ErrorType = ErrorType.Critical;
                        e.ErrorContent = string.Format(App.LoadString("IPAddressNotInRangeFormat"), minMulticastIpAddress,
                            maxMulticastIpAddress);
                        return;
                    }
                }
            }

            if (validRange)
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Critical;
                e.ErrorContent = App.LoadString("IPAddressFormatHint");
            }
            else
            {
                e.IsValid = true;
            }
        }

        #endregion

        #region Value coercion

        private void OnRtspPortSpin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
            int updatedValue = 0;

            // The sender must be a SpinEdit, which IsValueCoercionNeeded casts to. Marking the
            // event handled keeps the editor from applying its own step on top of the coerced
            // value.
            if (this.IsValueCoercionNeeded(sender, e.IsSpinUp, out updatedValue))
            {
                var model = this.editableSettings.UiWorkingSettings as UIEncoderSettings;

                // Clearing the local value first makes the assignment below register as a change
                // even if the model already holds the value. InvalidateProperty then has WPF
                // re-evaluate it so the bound editor refreshes.
                model.ClearValue(UIEncoderSettings.RtspStreamAddressPortProperty);
                model.RtspStreamAddressPort = (UInt16)updatedValue;
                model.InvalidateProperty(UIEncoderSettings.RtspStreamAddressPortProperty);

                e.Handled = true;
            }
        }

        private void OnRs232TcpPortSpin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
            int updatedValue = 0;

            if (this.IsValueCoercionNeeded(sender, e.IsSpinUp, out updatedValue))
            {
                var model = this.editableSettings.UiWorkingSettings as UIEncoderSettings;

                // The same clear, set and invalidate sequence as the RTSP port, applied to the
                // RS-232 TCP port.
                model.ClearValue(UIEncoderSettings.Rs232TcpPortProperty);
                model.Rs232TcpPort = (UInt16)updatedValue;
                model.InvalidateProperty(UIEncoderSettings.Rs232TcpPortProperty);

                e.Handled = true;
            }
        }

        private void OnFrameSizeWidthSpin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
            int updatedValue = 0;

            if (this.IsValueCoercionNeeded(sender, e.IsSpinUp, out updatedValue))
            {
                var model = this.editableSettings.UiWorkingSettings as UIEncoderSettings;
                // The same sequence for the encoding width, so that a spin on an off-step width
                // lands on a step boundary.
                model.ClearValue(UIEncoderSettings.EncodingFrameSizeWidthProperty);
                model.EncodingFrameSizeWidth = updatedValue;
                model.InvalidateProperty(UIEncoderSettings.EncodingFrameSizeWidthProperty);

                e.Handled = true;
            }
        }

        private void OnFrameSizeHeightSpin(object sender, DevExpress.Xpf.Editors.SpinEventArgs e)
        {
            int updatedValue = 0;

            if (this.IsValueCoercionNeeded(sender, e.IsSpinUp, out updatedValue))
            {
                var model = this.editableSettings.UiWorkingSettings as UIEncoderSettings;
                // The same sequence for the encoding height.
                model.ClearValue(UIEncoderSettings.EncodingFrameSizeHeightProperty);
                model.EncodingFrameSizeHeight = updatedValue;
                model.InvalidateProperty(UIEncoderSettings.EncodingFrameSizeHeightProperty);

                e.Handled = true;
            }
        }

        private void OnRecordingCheckChanged(object sender, RoutedEventArgs e)
        {
            // The network share rule depends on whether recording is enabled, so the field is
            // revalidated when that choice changes.
            this.textEditNetworkShare.DoValidate();
        }

        private bool IsValueCoercionNeeded(object sender, bool isSpinUp, out int updatedValue)
        {
            var editor = sender as DevExpress.Xpf.Editors.SpinEdit;

            int displayedValue;
            // Reads the text the user sees rather than the bound value, so digits typed but not
            // yet committed are used. Thousands separators of the current culture are accepted,
            // and text that fails to parse gives 0.
            Int32.TryParse(editor.DisplayText, NumberStyles.AllowThousands, CultureInfo.CurrentCulture.NumberFormat, out displayedValue);

            var increment = (int)editor.Increment;

            // Coerces only an in-range value that is not on a step. For example, with an increment
            // of 16, a displayed 1000 gives 992 on spin down and 1008 on spin up.
            if (displayedValue >= editor.MinValue && displayedValue <= editor.MaxValue && (displayedValue % increment != 0))
            {
                var lowLimit = (displayedValue / increment) * increment;
                updatedValue = isSpinUp ? (lowLimit + increment) : lowLimit;

                return true;
            }

            // When no coercion is needed the caller leaves the spin to the editor.
            updatedValue = displayedValue;
            return false;
        }

        /// <summary>
        /// Updates the frame size min/max values based on the specified video mode.
        /// </summary>
        /// <param name="videoMode">Video mode used to update the frame size min/max properties, may be null.</param>
        private void UpdateFrameSizeMaxValues(ValtaNix.Core.VideoMode videoMode, bool signalPresent)
        {
            // The defaults are used when there is no mode or no signal; they match the fallback
            // maximums in the frame size validators.
            var defaultWidth = 1920;
            var defaultHeight = 1200;

            if (videoMode != null && signalPresent)
            {
                defaultWidth = videoMode.FrameSize.Width;
                defaultHeight = videoMode.FrameSize.Height;
            }

            // Values coerced through code.
            this.spinFrameSizeWidth.MinValue = 128m;
            this.spinFrameSizeHeight.MinValue = 96m;

            // Values validated through code.
            this.spinFrameSizeWidth.MaxValue = defaultWidth;
            this.spinFrameSizeHeight.MaxValue = defaultHeight;
        }

        #endregion

        #region Help Button Management

        private void HelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is always available, whatever the state of the window.
            e.CanExecute = true;
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            UIHelper.ShowHelpFile(this);
        }

        #endregion

        #region Custom Focus Handling

        private void EncoderBitRate_ValidateHandler(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value != null)
            {
                double w = 0.0;
                // Only a '.' decimal point is accepted. Text such as "1,5" or a value with a sign
                // fails to parse, leaving 0, which is below the minimum and shows the range
                // message.
                double.TryParse(e.Value.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out w);

                // An in-range value leaves IsValid untouched.
                if (w > MaximumEncoderBitRate || w < MinimumEncoderBitRate)
                {
                    e.IsValid = false;
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = App.LoadString("EncoderBitRateValidRange");
                }
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Critical;
                e.ErrorContent = App.LoadString("InvalidData");
            }
        }

        private void RecordingFilenamePrefix_ValidateHandler(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            var text = (string)e.Value;

            // A null prefix passes without checks.
            if (text != null)
            {
                const int fileNamePrefixMaxLength = 19;

                //The filename prefix must not have any invalid path chars.
                if (!string.IsNullOrEmpty(text) && text.IndexOfAny(invalidPathChars) != -1)
                {
                    e.IsValid = false;
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = App.LoadString("FilenameInvalidChars");
                }
                else if (text.Length > fileNamePrefixMaxLength)
                {
                    e.IsValid = false;
                    e.ErrorType = ErrorType.Critical;
                    e.ErrorContent = App.LoadString("RecordingFilenamePrefixLengthHint");
                }
            }
        }

        private void RecordingNetworkPath_ValidateHandler(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            var text = (string)e.Value;
            // An unset radio button counts as recording disabled.
            var recording = this.radioEnableRecording.IsChecked.GetValueOrDefault();
            var valid = true;

            if (recording)
            {
                Uri uri;
                // With recording enabled, the path must be a non-blank absolute UNC file path.
                valid = !string.IsNullOrWhiteSpace(text) && Uri.TryCreate(text, UriKind.Absolute, out uri) && uri.IsUnc && uri.IsFile;
            }
            else if (!string.IsNullOrWhiteSpace(text))
            {
                Uri uri;
                // With recording disabled, an empty path is allowed, but any text given must still
                // be a UNC file path.
                valid = Uri.TryCreate(text, UriKind.Absolute, out uri) && uri.IsUnc && uri.IsFile;
            }

            if (!valid)
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Critical;
                e.ErrorContent = App.LoadString("RecordingPathInvalid");
            }
        }

        private void RS232Target_ValidateHandler(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // Validation can run before EncoderPane_Loaded has stored the settings; in that case
            // the value is accepted.
            if (this.editableSettings == null || this.editableSettings.UiWorkingSettings == null)
            {
                return;
            }

            var target = (UIRS232DecoderTarget)e.Value;
            var settings = this.editableSettings.UiWorkingSettings as UIEncoderSettings;

            // A missing target is an error only in Conduit mode and only when no target address is
            // stored in the core settings.
            if (target == null && string.IsNullOrEmpty(settings.CoreEncoderSettings.RS232.TargetDeviceAddress) && settings.Rs232ModeInUse == RS232EnableMode.Conduit)
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Critical;
                e.ErrorContent = App.LoadString("RS232TargetInvalid");
            }
        }
        #endregion

        private void ButtonStorageCredentialsClickHandler(object sender, RoutedEventArgs e)
        {
            // The dialog shares this window's data context, so credentials entered there are
            // edited on the same settings object.
            var editor = new RecordingCredentialsEditor();
            {
                // Owning it makes it center on this window and be closed by OnMustCloseChanged
                // along with this window.
                editor.Owner = this;
                editor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                editor.DataContext = this.DataContext;
            }

            // Modal; execution resumes here once the dialog closes.
            editor.ShowDialog();
        }

        #region IsInDesignMode

        public static bool IsInDesignModeStatic
        {
            get
            {
                // The designer overrides the default value of IsInDesignModeProperty, so reading
                // that default answers the question. It is computed once per process and then
                // cached.
                if (!EncoderPane.isInDesignMode.HasValue)
                {
                    var prop = DesignerProperties.IsInDesignModeProperty;
                    EncoderPane.isInDesignMode = (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;
                }
                return EncoderPane.isInDesignMode.Value;
            }
        }

        public bool IsInDesignMode
        {
            // Instance wrapper over the cached static value.
            get { return EncoderPane.IsInDesignModeStatic; }
        }

        #endregion
    }
    /// ReSharper restore RedundantNameQualifier
}
