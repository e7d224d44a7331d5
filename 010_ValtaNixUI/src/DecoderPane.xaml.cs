using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Net;

using log4net;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;

using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Docking;

using Matrox.Utilities;

using ValtaNix.Core;

namespace ValtaNix.UI
{
	/// <summary>
	/// Interaction logic for DecoderPane.xaml
	/// </summary>
	internal partial class DecoderPane : DXWindow
	{
		#region Private Fields

		private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(DecoderPane));

		private UIDecoder decoder;
		private UIEditableSettings editableSettings;

		private bool forceWindowShutdown = false;
		private bool deviceRebootInProgress = false;

		private static bool? isInDesignMode;

		#endregion Private Fields

		#region Dependency Properties

		private static DependencyProperty mustCloseProperty = DependencyProperty.Register("MustClose", typeof(bool),
		            	typeof(DecoderPane), new PropertyMetadata(false,
		            	                                          new PropertyChangedCallback(OnMustCloseChanged)));

		public bool MustClose
		{
			get { return (bool)GetValue(mustCloseProperty); }
			set { SetValue(mustCloseProperty, value); }
		}

		/// <summary>
		/// MustClose property's change-handler.
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnMustCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DecoderPane wnd = d as DecoderPane;

			// The window is closed only when the flag turns true and the window is shown, so
			// setting it on a hidden or closed window has no effect.
			if ((bool)e.NewValue && wnd != null && wnd.IsVisible)
			{
				// Set before Close so the Closing handler skips the unsaved-changes prompt.
				wnd.forceWindowShutdown = true;

				// The owner is read before closing, because the message box still needs a parent
				// once this window is gone.
				Window ownerWindow = wnd.Owner;

				// Owned windows are closed first so none is left open over a window that no longer
				// exists.
				foreach (Window ownedWindow in wnd.OwnedWindows)
					ownedWindow.Close();

				try
				{
					wnd.Close();
				}
				catch (InvalidOperationException)
				{   // already closing
				}

				// Show a message box after the Decoder Settings window has closed.
				UIHelper.ShowMessage(App.LoadString("DialogTitle"),
				                     App.LoadString("DecoderLost"),
				                     App.LoadString("DetailsClosed"),
				                     UIHelper.ImageSourceInfo, ownerWindow);
			}
		}

		#endregion Dependency Properties

		#region Construction/Destruction

		public DecoderPane()
		{
			InitializeComponent();

			// Events
			this.Loaded += DecoderPane_Loaded;
			this.Unloaded += DecoderPane_Unloaded;
			this.MouseLeftButtonUp += DecoderPane_MouseUp;
			this.Closing += DecoderPane_Closing;
		}
		#endregion Construction/Destruction

		#region Private Methods

		#region EventHandlers
		#region Window
		/// <summary>
		/// Updates the view on the one-time load.
		/// </summary>
		private void DecoderPane_Loaded(object sender, RoutedEventArgs e)
		{
			editableSettings = this.DataContext as UIEditableSettings;
			decoder = editableSettings.UiWorkingSettings.UIDevice as UIDecoder;
			UIDecoderSettings uiDecoderSettings = editableSettings.UiWorkingSettings as UIDecoderSettings;

			// Listen to decoding source changes, mainly to update the StreamAddress error from the binding.
			decoder.UiModel.UIDecodingSources.CollectionChanged += new NotifyCollectionChangedEventHandler(uiDecoderSettings.UIDecodingSources_CollectionChanged);

			// Listen to decoding source video standard changes, mainly to update viewport UI range.
			TypeDescriptor.GetProperties(decoder.UiDecoderInfo)["DecodingStreamVideoMode"].AddValueChanged(decoder.UiDecoderInfo, OnStreamVideoModeChanged);

			// Listen to window's size chang event to call EnsureVisibility
			TypeDescriptor.GetProperties(this)["Width"].AddValueChanged(this, OnWindowSizeChanged);
			TypeDescriptor.GetProperties(this)["Height"].AddValueChanged(this, OnWindowSizeChanged);

			DockWindowSizeAndLayout.Restore(this, settingsDockLayoutManager, FileLocations.DecoderSettingsWindowLayoutFilePath);

			// Set the initial focus
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
		}

		/// <summary>
		/// Clean-up information when the view is no longer needed.
		/// </summary>
		private void DecoderPane_Unloaded(object sender, RoutedEventArgs e)
		{
			// Stop listening to window's size chang event to call EnsureVisibility
			TypeDescriptor.GetProperties(this)["Width"].RemoveValueChanged(this, OnWindowSizeChanged);
			TypeDescriptor.GetProperties(this)["Height"].RemoveValueChanged(this, OnWindowSizeChanged);

			// Stop listening to decoding source changes, mainly to update the StreamAddress error from the binding.
			UIDecoderSettings uiDecoderSettings = editableSettings.UiWorkingSettings as UIDecoderSettings;
			// Removing a new delegate works because delegate equality compares the target and
			// method, so this detaches the handler added on load.
			decoder.UiModel.UIDecodingSources.CollectionChanged -= new NotifyCollectionChangedEventHandler(uiDecoderSettings.UIDecodingSources_CollectionChanged);
			TypeDescriptor.GetProperties(decoder.UiDecoderInfo)["DecodingStreamVideoMode"].RemoveValueChanged(decoder.UiDecoderInfo, OnStreamVideoModeChanged);
		}

		private void DecoderPane_Closing(object sender, CancelEventArgs e)
		{
			// The unsaved-changes prompt is skipped after a successful reboot or a forced
			// shutdown, since the settings will be reloaded anyway.
			if (editableSettings.IsDirty && !deviceRebootInProgress && !forceWindowShutdown)
			{
				TaskWindowButtonData[] buttons = new[] {
					// CommandButton overrides: CommandButtonContent, CommandButtonHints
					new TaskWindowButtonData(TaskWindowCommonButtonID.Yes,
					       App.LoadString("Settings.CloseWindow"),
					       App.LoadString("ChangesLost"), true, false),
					new TaskWindowButtonData(TaskWindowCommonButtonID.No,
					       App.LoadString("Settings.CancelCloseWindow"),
					       App.LoadString("ChangesKept"), false, true),
				};

				TaskWindowCommonButtonID rslt = UIHelper.ShowTaskMessage(
					new TaskWindowOptions {
						Owner = this,
						Title = App.LoadString("DialogTitle"),
						MainInstructions = App.LoadString("DecoderSettingsNotApplied"),
						Content = App.LoadString("SettingsNotAppliedDetails"),
						CommandButtons = buttons,
						MainIcon = UIHelper.ImageSourceInfo });

				if (rslt == TaskWindowCommonButtonID.No && forceWindowShutdown == false)
					e.Cancel = true;
			}

			if (!e.Cancel)
			{	// Also need to disconnect the editableSettings from the Decoder device otherwise the
				// binding engine would end up calling methods on UiDecoderSettings and the device would
				// just ignore them.
				decoder.EditableSettings = null;

				// Save the window size and the layout of the docking panels
				DockWindowSizeAndLayout.Save(settingsDockLayoutManager, FileLocations.DecoderSettingsWindowLayoutFilePath, Width, Height);
			}
		}
		/// <summary>
		/// Ensure the window is visible.
		/// </summary>
		private void DecoderPane_MouseUp(object sender, EventArgs e)
		{
			EnsureVisibility();
		}

		/// <summary>
		/// Ensures that the window doesn't act as if off screen.
		/// </summary>
		private void EnsureVisibility()
		{
			double left = SystemParameters.VirtualScreenLeft;
			double top = SystemParameters.VirtualScreenTop;
			double width = SystemParameters.VirtualScreenWidth;
			double height = SystemParameters.VirtualScreenHeight;

			// Only the left, bottom and right edges are clamped; the top edge is not checked, and
			// a window larger than the virtual screen still ends up with its left edge clamped by
			// the right-edge rule.
			if (Left < left)
				Left = left;
			if (Top + Height > top + height)
				Top = top + height - Height;
			if (Left + Width > left + width)
				Left = left + width - Width;
		}
		#endregion Window

		#region Button Handlers

		/// <summary>
		/// Tell DeviceControl that we want to start playing the stream.
		/// </summary>
		private void StartButton_Click(object sender, RoutedEventArgs e)
		{
			Button clickedButton = e.OriginalSource as Button;

			// To avoid any button's focus problem
			clickedButton.IsHitTestVisible = false;
            SplashScreenControl.Show<IndeterminateProgressSplashScreen>();

			// Our synced copy is handy when we need to send something, but be cautious since
			// we want to start the play from the current device state, not its clone

            DecoderSettingsData uiDecoderDevice = editableSettings.UiWorkingSettings.CoreDeviceSettings as DecoderSettingsData;
            // The Start action is set on the working copy's core settings, so InternalApply clones
            // it together with the user's pending edits.
            uiDecoderDevice.ActionByStreamId[DecodeStreamId.Stream1] = StreamAction.Play;
            this.InternalApply();
            SplashScreenControl.Close();

			// To avoid any button's focus problem
			clickedButton.IsHitTestVisible = true;

			e.Handled = true;
		}

		/// <summary>
		/// Tell DeviceControl that we want to stop playing the stream.
		/// </summary>
		private void StopButton_Click(object sender, RoutedEventArgs e)
		{
			SplashScreenControl.Show<IndeterminateProgressSplashScreen>();

			Button clickedButton = e.OriginalSource as Button;

			// To avoid any button's focus problem
			clickedButton.IsHitTestVisible = false;

			// We clone only because we want to modify the setting to assure a STOP,
			// rather than depending actually on the current synced setting's content
			// and we don't want the working copy the user is building to change.
            DecoderSettingsData settings = ((DeviceSettingsData)decoder.UiDecoderSettings.CoreDecoderSettings).DeepClone() as DecoderSettingsData;
			settings.ActionByStreamId[DecodeStreamId.Stream1] = StreamAction.Stop;

			ResultCollection results = decoder.Apply(settings);
            
            SplashScreenControl.Close();

			ResultCollection deviceStartStopResults = results.Filter(ResultSource.Device); // start/stop and reboot may also produce this.
			if (deviceStartStopResults.IsFailurePresent())
			{
				UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"),
					App.LoadString("StopFailed"),
					UIHelper.GetErrorMessageFromResult(deviceStartStopResults),
					UIHelper.ImageSourceWarning, this);
			}

			// To avoid any button's focus problem
			clickedButton.IsHitTestVisible = true;

			e.Handled = true;
		}

		/// <summary>
		/// Tell DeviceControl that we want to reboot the device.
		/// </summary>
		private void RebootButton_Click(object sender, RoutedEventArgs e)
		{
			TaskWindowButtonData[] buttons = new[] {
					new TaskWindowButtonData(TaskWindowCommonButtonID.Ok, App.LoadString("Reboot.RebootNow"), null, true, false),
					new TaskWindowButtonData(TaskWindowCommonButtonID.Cancel, App.LoadString("Reboot.Cancel"), null, false, true),
				};

			TaskWindowOptions options = new TaskWindowOptions {
					Owner = this,
					Title = App.LoadString("DialogTitle"),
					MainInstructions = App.LoadString("Reboot.ConfirmOneDevice"),
				};
			if (editableSettings.IsDirty)
				options.Content = App.LoadString("Reboot.ConsequencesPageDirty");
			else
				options.Content = App.LoadString("Reboot.Consequences");
			options.CommandButtons = buttons;
			options.MainIcon = UIHelper.ImageSourceWarning;

			TaskWindowCommonButtonID rslt = UIHelper.ShowTaskMessage(options);

			if (rslt == TaskWindowCommonButtonID.Ok)
			{
				SplashScreenControl.Show<IndeterminateProgressSplashScreen>();

				Result reboot = decoder.Reboot();

				SplashScreenControl.Close();

				if (reboot.IsSuccess)
				{
					// when re-opened, the settings will be reloaded and rebooted will not be mis-interpreted
					deviceRebootInProgress = true;
					
					this.Close();
				}
				else
				{
					UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), App.LoadString("RebootFailed"),
						UIHelper.GetErrorMessageFromResult(reboot), UIHelper.ImageSourceWarning, this);
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Update the device with UI's changes.
		/// </summary>
		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			SplashScreenControl.Show<IndeterminateProgressSplashScreen>();
			this.InternalApply();
			SplashScreenControl.Close();
			e.Handled = true;
		}

		/// <summary>
		/// Do the actual Apply logic from the ApplyButton_Click routed event handler.
		/// (Not in the routed event handler to allow calling this elsewhere).
		/// </summary>
		/// <returns>Outcome of operation</returns>
		private ResultCollection InternalApply()
		{
			// A static address is refused before anything is sent when it differs from the current
			// one and another host already answers on it; the splash screen is closed first so the
			// message box is not hidden behind it.
			if (editableSettings.IsNetworkSettingsDirty
				&& editableSettings.UiWorkingSettings.UseStaticIp
				&& !editableSettings.IsWorkingIPAddressCurrent()
				&& IPAddressHelper.IsIPAddressInUse(editableSettings.UiWorkingSettings.Ipv4Address))
			{
				SplashScreenControl.Close();

				UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), 
				                     App.LoadString("ApplyFailed"),
				                     App.LoadString("IPInUse"),
				                     UIHelper.ImageSourceError,
				                     this);
				return new ResultCollection(new Result(ResultValue.OnlyPartialSuccess, ResultSource.Network));
			}

			// Captured before Apply, because syncing the working settings afterwards would no
			// longer report the network part as dirty.
			bool needToCloseWindow = editableSettings.IsNetworkSettingsDirty;

			editableSettings.ApplyInProgress = true;

            // The device receives a clone, so whatever Apply writes into it does not alter the
            // working copy the user is editing.
            DecoderSettingsData coreSettings = editableSettings.UiWorkingSettings.CoreDeviceSettings.DeepClone() as DecoderSettingsData;
			ResultCollection resultCollection = decoder.Apply(coreSettings);

			// Partitions of the results for each part we apply
			List<ResultSource> generalSources = new List<ResultSource>
	         {
	            ResultSource.StartStop,
	            ResultSource.Device
	         };
			// Everything except StartStop and Device results counts as the settings part of the
			// apply; the two excluded sources are judged separately below.
			ResultCollection deviceNetworkOtherResults = resultCollection.FilterOut(generalSources);

			bool deviceNetworkOtherApplyCompletelyWorked = deviceNetworkOtherResults.IsCompleteSuccess();
			bool deviceNetworkOtherApplyPartiallyFailed = deviceNetworkOtherResults.IsFailurePresent()
																	  && !deviceNetworkOtherResults.IsTotalFailure();

			// Update for converterSettingsPage.UpdateBindingTargets behavior, after resultCollection is made.
			editableSettings.PartialApply = deviceNetworkOtherApplyPartiallyFailed;

			// Now we should have working and synced in sync, except when some results failed.
			if (deviceNetworkOtherApplyCompletelyWorked)
			{
				// Working and synced copies are brought together only when every settings result
				// succeeded; on any failure the synced copy keeps the device's previous state.
				UIDecoder.SyncSettingsWithCore(coreSettings, decoder.UiDecoderSettings);

				// We must sync only after it has been processed at lower level.
				DecoderSettingsData syncedSettings = ((DeviceSettingsData)coreSettings).DeepClone() as DecoderSettingsData;
				editableSettings.UpdateDeviceSettings(syncedSettings);
			}
			editableSettings.ApplyInProgress = false;

			ResultCollection startStopResults = resultCollection.Filter(generalSources);
			bool startStopApplyCompletelyWorked = startStopResults.IsCompleteSuccess();

			if (startStopApplyCompletelyWorked)
			{
				// The window closes after a network change, since the device may now be reachable
				// at a different address.
				if (needToCloseWindow)
					this.Close();
			}

			// For now, both their error message are put in the same message box.
			string errorMessage = null;
			string mainInstruction = null;
			if (!deviceNetworkOtherApplyCompletelyWorked)
			{
				if (deviceNetworkOtherApplyPartiallyFailed)
				{
					mainInstruction = App.LoadString("PartialApplyFailureSettingsThatFailedWereReset");
				}
				else
				{
					mainInstruction = App.LoadString("ApplyFailed");
				}
				errorMessage = UIHelper.GetErrorMessageFromResult(deviceNetworkOtherResults);
			}
			else if (!startStopApplyCompletelyWorked)
			{
				bool startFailed = false;

				// Only the last StartStop result decides startFailed, because each matching result
				// overwrites the flag; an UPDATE_IN_PROGRESS error selects the "apply succeeded
				// but start failed" wording.
				foreach (Result result in startStopResults)
				{
					if(result.Source == ResultSource.StartStop)
					{
						ValtaNix.Core.LowLevelResult llResult = result as ValtaNix.Core.LowLevelResult;
						if (llResult != null && llResult.Error == ValtaNix.Core.LowLevelErrorCode.UPDATE_IN_PROGRESS)
							startFailed = true;
						else
							startFailed = false;
					}
				}
				if (startFailed)
				{
					// mainInstruction and errorMessage are null on this path, and string
					// concatenation with null yields just the loaded text.
					mainInstruction += App.LoadString("ApplySucceededButStartFailed");
				}
				else
				{
					mainInstruction += App.LoadString("DeviceStartStopFailed");
				}
				errorMessage += UIHelper.GetErrorMessageFromResult(startStopResults);
			}

			if (!deviceNetworkOtherApplyCompletelyWorked
				|| !startStopApplyCompletelyWorked)
			{
				SplashScreenControl.Close();

				UIHelper.ShowMessage(App.LoadString("DialogErrorTitle"), mainInstruction, errorMessage,
									 UIHelper.ImageSourceWarning, this);
			}

			return resultCollection;
		}
		
		#endregion Button Handlers

		#region Decoder handlers
		private void OnStreamVideoModeChanged(object sender, EventArgs e)
		{
			UIDecoderSettings uiDecoderSettings = editableSettings.UiWorkingSettings as UIDecoderSettings;
			uiDecoderSettings.UpdateViewportExceedsCurrentStream();
		}

		#endregion Decoder handlers

		#region StreamSettings Validation handlers

		private void ValidateAsIpAddress(object sender, ValidationEventArgs e)
		{
			e.IsValid = IPAddressHelper.IsDecentIPv4Address(e.Value as string);
			e.ErrorType = ErrorType.Critical;
			e.ErrorContent = App.LoadString("IPAddressFormatHint");

			// Now handle the case where we're changing IP but not the mask... The whole subnet would be invalid
			if(e.IsValid && editableSettings != null)
			{
				UIDecoderSettings settings = editableSettings.UiWorkingSettings as UIDecoderSettings;
				if (e.Source == textEditAddress)
				{
					IPAddress currentIp = null;
					IPAddress currentMask = null;
					// The check only runs for the address field and only when both the typed
					// address and the current subnet mask parse; a mask edit alone does not
					// re-validate the address here.
					if (IPAddress.TryParse(e.Value as string, out currentIp) && IPAddress.TryParse(settings.Ipv4SubnetMask, out currentMask))
					{
						uint ip = IPAddressHelper.IPAddressToValue(currentIp);
						uint mask = IPAddressHelper.IPAddressToValue(currentMask);
						uint subnetId = ip & (~mask);

						if (subnetId == 0 || subnetId == ~mask)
						{
							e.IsValid = false;
							e.ErrorContent = App.LoadString("IPAddressReservedHint");
						}
					}
				}
			}
		}

		private void ValidateStreamAddress(object sender, ValidationEventArgs e)
		{
			e.IsValid = !string.IsNullOrWhiteSpace(e.Value as string);
			if (!e.IsValid)
			{
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = App.LoadString("StreamAddressHint");
			}
		}

		private void ValidateViewportLeftSide(object sender, ValidationEventArgs e)
		{
			if (e.Value != null)
			{
				uint number = 0;
				// An unparsable text leaves number at 0, which is even and so passes this check.
				uint.TryParse(e.Value.ToString(), out number);

				// Only even value is valid.
				e.IsValid = (number % 2 == 0);
				e.ErrorType = ErrorType.Critical;
			}
			else
			{
				// Should never happen since validity is checked in the setter
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
			}
		}

		private void ValidateViewportWidth(object sender, ValidationEventArgs e)
		{
			if (e.Value != null)
			{
				uint number = 0;
				uint.TryParse(e.Value.ToString(), out number);

				// Only even value is valid.
				e.IsValid = (number % 2 == 0);
				e.ErrorType = ErrorType.Critical;
			}
			else
			{
				// Should never happen since validity is checked in the setter
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
			}
		}

		private void ValidateRs232TcpPort(object sender, ValidationEventArgs e)
		{
			if (e.Value != null)
			{
				uint number = 0;
				uint.TryParse(e.Value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);

				// A text that fails to parse leaves number at 0 and is therefore rejected as below
				// 1. Valid ports are 1 to 65535.
				if (number > 65535 || number < 1)
				{
					e.IsValid = false;
					e.ErrorType = ErrorType.Critical;
					e.ErrorContent = App.LoadString("Rs232TcpPortInvalid");
				}
			}
			else
			{
				// Should never happen since validity is checked in the setter
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = App.LoadString("InvalidData");
			}
		}

		#endregion StreamSettings Validation handlers

		#region Handlers for ease-of-use XAML features (XAML has no "validated,updates"-binding)

		private void OnWindowSizeChanged(object sender, EventArgs e)
		{
			EnsureVisibility();
		}

		private void OnViewportLeftSideSpin(object sender, SpinEventArgs e)
		{
			SpinEdit spinEdit = sender as SpinEdit;

			int currentValue = 0;
			int.TryParse(spinEdit.DisplayText, NumberStyles.AllowThousands, CultureInfo.CurrentCulture.NumberFormat, out currentValue);

			// We must not exceed the limits of the spinedit.
			if ((decimal)currentValue + spinEdit.Increment >= spinEdit.MinValue && spinEdit.MinValue != null &&
				  (decimal)currentValue - spinEdit.Increment <= spinEdit.MaxValue && spinEdit.MaxValue != null
				  && currentValue % 2 != 0)
			{
				UIDecoderSettings uiDecoderSettings = editableSettings.UiWorkingSettings as UIDecoderSettings;
				// Clearing and then invalidating the property forces the binding to refresh even
				// when the new value would otherwise be treated as unchanged.
				uiDecoderSettings.ClearValue(UIDecoderSettings.ViewPortLeftSideProperty);
                uiDecoderSettings.ViewPortLeftSide = e.IsSpinUp ? (int)(currentValue + 1): (int)(currentValue - 1);
				uiDecoderSettings.InvalidateProperty(UIDecoderSettings.ViewPortLeftSideProperty);
				e.Handled = true;
            }
		}

		private void OnViewportWidthSpin(object sender, SpinEventArgs e)
		{
			SpinEdit spinEdit = sender as SpinEdit;

			int currentValue = 0;
			int.TryParse(spinEdit.DisplayText, NumberStyles.AllowThousands, CultureInfo.CurrentCulture.NumberFormat, out currentValue);

			// We must not exceed the limits of the spinedit.
			if ((decimal)currentValue >= spinEdit.MinValue && spinEdit.MinValue != null &&
				 (decimal)currentValue <= spinEdit.MaxValue && spinEdit.MaxValue != null
				  && currentValue % 2 != 0)
			{
				UIDecoderSettings uiDecoderSettings = editableSettings.UiWorkingSettings as UIDecoderSettings;
				uiDecoderSettings.ClearValue(UIDecoderSettings.ViewPortWidthProperty);
                uiDecoderSettings.ViewPortWidth = e.IsSpinUp ? (int)(currentValue + 1): (int)(currentValue - 1);
				uiDecoderSettings.InvalidateProperty(UIDecoderSettings.ViewPortWidthProperty);
				e.Handled = true;
			}
		}

		private void OnRs232TcpPortSpin(object sender, SpinEventArgs e)
		{
			SpinEdit spinEdit = sender as SpinEdit;

			int currentValue = 0;
			int.TryParse(spinEdit.DisplayText, NumberStyles.AllowThousands, CultureInfo.CurrentCulture.NumberFormat, out currentValue);

			// We must not exceed the limits of the spinedit.
			if (((e.IsSpinUp && (decimal)currentValue + spinEdit.Increment <= spinEdit.MaxValue && spinEdit.MaxValue != null) ||
				  (!e.IsSpinUp && (decimal)currentValue - spinEdit.Increment >= spinEdit.MinValue && spinEdit.MinValue != null)))
			{
				UIDecoderSettings uiDecoderSettings = editableSettings.UiWorkingSettings as UIDecoderSettings;
				uiDecoderSettings.ClearValue(UIDecoderSettings.Rs232TcpPortProperty);
				uiDecoderSettings.Rs232TcpPort = e.IsSpinUp ? currentValue + (int)spinEdit.Increment : currentValue - (int)spinEdit.Increment;
				uiDecoderSettings.InvalidateProperty(UIDecoderSettings.Rs232TcpPortProperty);
				e.Handled = true;
			}
		}

		#endregion Handlers for ease-of-use XAML features (XAML has no "validated,updates"-binding)

		#endregion EventHandlers

		#region Help Handlers
		private void HelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Show Window help
		/// </summary>
		private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			UIHelper.ShowHelpFile(this);
		}
		#endregion

		#region Settings Changed Handlers
		private void SettingsChanged_DismissClicked(object sender, MouseButtonEventArgs e)
		{
			editableSettings.IsMasterSettingsChanged = false;

			e.Handled = true;
		}

		private void SettingsChanged_UpdateClicked(object sender, RoutedEventArgs e)
		{
			editableSettings.UpdateWorkingWithMasterSettings();

			e.Handled = true;
		}
		#endregion Settings Changed Handlers

		#endregion Private Methods

		#region Public Methods
		#region Properties
		public static bool IsInDesignModeStatic
		{
			get
			{
				if (!DecoderPane.isInDesignMode.HasValue)
				{
					DependencyProperty prop = DesignerProperties.IsInDesignModeProperty;
					// The default value of IsInDesignModeProperty is true only inside a designer;
					// it is read once and cached in the static field.
					DecoderPane.isInDesignMode = (bool)DependencyPropertyDescriptor
						.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;
				}
				return DecoderPane.isInDesignMode.Value;
			}
		}
		public bool IsInDesignMode
		{
			get { return IsInDesignModeStatic; }
		}
		#endregion Properties
		#endregion Public Methods
	}
}
