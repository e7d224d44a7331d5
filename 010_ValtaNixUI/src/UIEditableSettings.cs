namespace ValtaNix.UI
{
	using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using log4net;
    using ValtaNix.Core;

    /// <summary>
    /// An UI representation of editable and masterable device settings. 
    /// EditableSettings is linked to <see cref="UIWorkingSettings"/>.ID, 
    /// and it provides means 
    /// to communicate with the server via throttling and scheduling, 
    /// users do not directly talk to server. 
    /// </summary>
    internal class UIEditableSettings : DependencyObject
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(UIEditableSettings));

        private ValtaNix.Core.DeviceSettingsData coreOriginalWorkingSettings;

        private ValtaNix.Core.DeviceSettingsData coreMasterSettings;

        /// <summary>
        /// Indicate a apply is in Progress, thus the master settings update should be sliced
        /// into background schedule.
        /// </summary>
        private bool applyInProgress;

        /// <summary>
        /// The dispatcher for UI thread
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// Initializes a new instance of the UIEditableSettings class.
        /// Notice its order with UIDeviceSettings.EditableSettings,
        /// which is pass in as uiDeviceSettings.
        /// </summary>
        /// <param name="uiDeviceSettings">The device settings being edited.</param>
        public UIEditableSettings(UIDeviceSettings uiDeviceSettings)
        {
            this.UiWorkingSettings = uiDeviceSettings;
            this.UiExtraData = new UIDeviceSettingsExtraData();

            this.coreOriginalWorkingSettings = uiDeviceSettings.CoreDeviceSettings.DeepClone() as DeviceSettingsData;
            this.coreMasterSettings = uiDeviceSettings.CoreDeviceSettings.DeepClone() as DeviceSettingsData;

            this.dispatcher = this.UiWorkingSettings.UIDevice.UiModel.ThreadDispatcher;

            UiWorkingSettings.DeviceSettingsChanged += DeviceSettingsChangedWorker;
            UiExtraData.ExtraDataChanged += DeviceExtraDataChangedWorker;

            this.IsDirty = false;
            this.IsExtraDataDirty = false;

            this.PendingMasterSettings = null;
            this.PendingModifiedSettings = UIModel.PossibleDeviceSettings.None;
        }

        /// <summary>
        /// Gets the working settings.
        /// </summary>
        public UIDeviceSettings UiWorkingSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the original working settings.
        /// </summary>
        public DeviceSettingsData CoreOriginalWorkingSettings
        {
            get
            {
                return this.coreOriginalWorkingSettings;
            }
        }

        /// <summary>
        /// Gets the pending master settings.
        /// </summary>
        public DeviceSettingsData PendingMasterSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the pending modified master settings.
        /// </summary>
        public UIModel.PossibleDeviceSettings PendingModifiedSettings
        {
            get;
            private set;
        }

        /// <summary>
		/// Gets the editable data in UI.
		/// </summary>
		public UIDeviceSettingsExtraData UiExtraData
		{
			get;
			private set;
		}

        /// <summary>
        /// Gets or sets a value indicating whether the data context is dirty to be synched by scheduler.
        /// Exposed to outside to attach handler.
        /// Arbitary control can punch in to show hints.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return (bool)this.GetValue(IsDirtyProperty);
            }
            
            set
            {
                this.SetValue(IsDirtyProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the extra data is dirty to be synched by scheduler.
        /// Exposed to outside to attach handler.
        /// Arbitary control can punch in to show hints.
        /// </summary>
        public bool IsExtraDataDirty
        {
            get
            {
                return (bool)this.GetValue(IsExtraDataDirtyProperty);
            }
            
            set
            {
                this.SetValue(IsExtraDataDirtyProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether any of the network related settings is dirty. 
        /// </summary>
        public bool IsNetworkSettingsDirty
        {
            get
            {
                return (bool)this.GetValue(IsNetworkSettingsDirtyProperty);
            }

            set
            {
                this.SetValue(IsNetworkSettingsDirtyProperty, value);
            }
        }

		public bool IsMasterSettingsChanged
		{
			get
			{
				return (bool)this.GetValue(IsMasterSettingsChangedProperty);
			}

			set
			{
				this.SetValue(IsMasterSettingsChangedProperty, value);
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether an apply is in progress.
        /// During this time the master settings is not applied and pending
        /// to be applied until the apply is finished.
        /// </summary>
        public bool ApplyInProgress
        {
            get
            {
                return this.applyInProgress;
            }

            set
            {
                var flag = this.applyInProgress == true && value == false;
                this.applyInProgress = value;
                
                if (flag && this.PendingMasterSettings != null)
                {
                    // More update is pending, signal UI to update accordingly.
                    UpdateMasterSettings(this.PendingMasterSettings, this.PendingModifiedSettings);
                    this.PendingMasterSettings = null;
                    this.PendingModifiedSettings = UIModel.PossibleDeviceSettings.None;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether partial master settings
        /// should apply to UI, because the corresponding device is playing
        /// an ADS.
        /// </summary>
        public bool PartialApply
        {
            get;
            set;
        }

        /// <remarks>
        /// When a setting is copied to the working area, we need to modify things here.
        /// Now the only thing here is to give a chance to decoder settings to copy matching
        /// decoding source.
        /// </remarks>
        public void UpdateDeviceSettings(DeviceSettingsData uiDeviceSettings)
        {
            this.coreOriginalWorkingSettings = uiDeviceSettings;
            this.IsDirty = this.coreOriginalWorkingSettings != this.UiWorkingSettings.CoreDeviceSettings;

            UIDecoderSettings uiDecSet = this.UiWorkingSettings as UIDecoderSettings;
            if (uiDecSet != null)
            {
                uiDecSet.SyncMatchingDecodingSource();
            }
        }

        public void UpdateMasterSettings(DeviceSettingsData masterSettings, UIModel.PossibleDeviceSettings modifiedSettings)
        {
            if (ApplyInProgress)
            {
                this.PendingMasterSettings = masterSettings.DeepClone() as DeviceSettingsData;
                this.PendingModifiedSettings = modifiedSettings;
                return;
            }
            
            this.coreMasterSettings = masterSettings.DeepClone() as DeviceSettingsData;

            if (this.UiWorkingSettings.UIDevice.UserRole == UserRole.Observer)
            {
                // At current design Observer do not editable, thus master settings should map directly to working settings.
                this.coreOriginalWorkingSettings = masterSettings.DeepClone() as DeviceSettingsData;
                this.UpdateWorkingWithMasterSettings();
            }
            else
            {
                // In the cases that user role is not Observer, Master settings will not 
                // apply directly to the UI. Instead, it acts as a change hint, and present
                // designer with a notice of update (defized in xxxSettingsControl_Statemodule.cs ),
                // that User can apply.
                if (modifiedSettings.HasFlag(UIModel.PossibleDeviceSettings.Decoder_Failsafe))
                {
                    var us = this.CoreOriginalWorkingSettings as DecoderSettingsData;
                    var them = masterSettings as DecoderSettingsData;
                    if (us != null && them != null)
                    {
                        us.EnableFailsafe = them.EnableFailsafe;
                        us.FailsafeDelay = them.FailsafeDelay;

                        var decoderSettings = this.UiWorkingSettings.CoreDeviceSettings as DecoderSettingsData;
                        decoderSettings.EnableFailsafe = them.EnableFailsafe;
                        decoderSettings.FailsafeDelay = them.FailsafeDelay;
                        this.UiWorkingSettings.SyncControls();
                    }
                }

                if (modifiedSettings.HasFlag(UIModel.PossibleDeviceSettings.Encoder_Action))
                {
                    var us = this.CoreOriginalWorkingSettings as EncoderSettingsData;
                    var them = masterSettings as EncoderSettingsData;
                    if (us != null && them != null)
                    {
                        us.Action = them.Action;

                        var encoderSettings = this.UiWorkingSettings.CoreDeviceSettings as EncoderSettingsData;
                        encoderSettings.Action = them.Action;
                        this.UiWorkingSettings.SyncControls();
                    }
                }

                if (modifiedSettings.HasFlag(UIModel.PossibleDeviceSettings.Decoder_Action))
                {
                    var us = this.CoreOriginalWorkingSettings as DecoderSettingsData;
                    var them = masterSettings as DecoderSettingsData;
                    if (us != null && them != null)
                    {
                        us.ActionByStreamId[DecodeStreamId.Stream1] = them.ActionByStreamId[DecodeStreamId.Stream1];

                        var decoderSettings = this.UiWorkingSettings.CoreDeviceSettings as DecoderSettingsData;
                        decoderSettings.ActionByStreamId[DecodeStreamId.Stream1] = them.ActionByStreamId[DecodeStreamId.Stream1];
                        this.UiWorkingSettings.SyncControls();
                    }
                }

                if (modifiedSettings.HasFlag(UIModel.PossibleDeviceSettings.Encoder_Recording))
                {
                    var us = this.CoreOriginalWorkingSettings as EncoderSettingsData;
                    var them = masterSettings as EncoderSettingsData;
                    if (us != null && them != null &&
                        us.Recording.Enable == them.Recording.Enable &&
                        us.Recording.Path == them.Recording.Path &&
                        us.Recording.MaxFileDuration == them.Recording.MaxFileDuration &&
                        us.Recording.DelayedStartTime == them.Recording.DelayedStartTime &&
                        us.Recording.DelayedDuration == them.Recording.DelayedDuration &&
                        them.Recording.IsDelayed == false)
                    {
                        us.Recording.IsDelayed = them.Recording.IsDelayed;

                        var encoderSettings = this.UiWorkingSettings.CoreDeviceSettings as EncoderSettingsData;
                        encoderSettings.Recording.IsDelayed = them.Recording.IsDelayed;
                        this.UiWorkingSettings.SyncControls();
                    }
                }
            }

            // In cases of mirror apply, we have to take care of extra changes apart from what we currently have ticked in UI.
            if (this.PartialApply)
            {
                this.UpdateWorkingWithMasterSettings();
                this.PartialApply = false;
                this.IsMasterSettingsChanged = false;
            }
            else
            {
				this.IsMasterSettingsChanged = this.coreMasterSettings != this.CoreOriginalWorkingSettings;
            }
        }

        public void UpdateWorkingWithMasterSettings()
        {
            // Change working settings to master settings, 
            // allowing subsequent settings comparison.
            this.UiWorkingSettings.CoreDeviceSettings = this.coreMasterSettings.DeepClone() as DeviceSettingsData;

            // Clear embedded dirty flags.
            this.UpdateDeviceSettings(this.coreMasterSettings.DeepClone() as DeviceSettingsData);
            this.UiWorkingSettings.SyncControls();
            this.IsMasterSettingsChanged = this.coreMasterSettings != this.CoreOriginalWorkingSettings;
            this.IsNetworkSettingsDirty = !DeviceSettingsData.IsAllNetworkDataEqual(
                this.coreMasterSettings.AllNetworkData, this.coreOriginalWorkingSettings.AllNetworkData);
        }

        /// <summary>
        /// Check whether the working IP address is reachable in the proposed network setting change. 
        /// IMPORTANT! We are using working settings IP address to check for reachability, 
        /// while the proposed settings has been applied to the device already.
        /// </summary>
        public bool IsWorkingIPAddressCurrent()
        {
            NetworkConfigData first = null;
            foreach (NetworkConfigData netData in this.coreOriginalWorkingSettings.AllNetworkData.Values)
            {
                first = netData;
                break;
            }

            return this.UiWorkingSettings.Ipv4Address == first.Ipv4Address;
        }

        /// <summary>
        /// Handle device settings changed event from model.
        /// Used to update the user visible parts.
        /// dispatched onto UI thread.
        /// </summary>
        /// <param name="sender">The object that issued the event.</param>
        /// <param name="e">The event arguments.</param>
        private void DeviceSettingsChangedWorker(object sender, DeviceSettingsEventArgs e)
        {
            this.dispatcher.Invoke(new Action<object, DeviceSettingsEventArgs>(this.DeviceSettingsChanged), sender, e);
        }        

        /// <summary>
        /// Handle extra data changed event, dispatched onto UI thread.
        /// </summary>
        /// <param name="sender">The object that issued the event.</param>
        /// <param name="e">The event arguments.</param>
        private void DeviceExtraDataChangedWorker(object sender, ExtraDataEventArgs e)
        {
            this.dispatcher.Invoke(new Action<object, ExtraDataEventArgs>(this.ExtraDataChanged), sender, e);
        }

        /// <summary>
        /// Handle device settings changed in UI thread.
        /// </summary>
        /// <param name="sender">The object that issued the event.</param>
        /// <param name="e">The event arguments.</param>
        private void DeviceSettingsChanged(object sender, DeviceSettingsEventArgs e)
        {
            if (Thread.CurrentThread != this.dispatcher.Thread)
            {
                Log.Error("DeviceSettingsChanged is called on a non-UI thread!");
                return;
            }

            if (e.Settings != null)
            {
                this.IsDirty = e.Settings != this.coreOriginalWorkingSettings;
                this.IsNetworkSettingsDirty = !DeviceSettingsData.IsAllNetworkDataEqual(e.Settings.AllNetworkData, this.coreOriginalWorkingSettings.AllNetworkData);
            }
        }

        /// <summary>
        /// Handle extra data changed in UI thread.
        /// </summary>
        /// <param name="sender">The object that issued the event.</param>
        /// <param name="e">The event arguments.</param>
        private void ExtraDataChanged(object sender, ExtraDataEventArgs e)
        {
            if (Thread.CurrentThread != this.dispatcher.Thread)
            {
                Log.Error("DeviceSettingsChanged is called on a non-UI thread!");
                return;
            }

            this.IsExtraDataDirty = e.ExtraData != null;
        }

        /// <summary>
        /// Backed by DP IsDirty.
        /// </summary>
        public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register(
             "IsDirty",
             typeof(bool),
             typeof(UIEditableSettings));
        
        /// <summary>
        /// Backed by DP IsExtraDataDirty.
        /// </summary>
        public static readonly DependencyProperty IsExtraDataDirtyProperty = DependencyProperty.Register(
             "IsExtraDataDirty",
             typeof(bool),
             typeof(UIEditableSettings));

        /// <summary>
        /// Backed by DP IsNetworkSettingsDirty.
        /// </summary>
        public static readonly DependencyProperty IsNetworkSettingsDirtyProperty = DependencyProperty.Register(
             "IsNetworkSettingsDirty",
             typeof(bool),
             typeof(UIEditableSettings));

		/// <summary>
		/// Backed by DP IsMasterSettingsChanged.
		/// </summary>
		public static readonly DependencyProperty IsMasterSettingsChangedProperty = DependencyProperty.Register(
			 "IsMasterSettingsChanged",
			 typeof(bool),
			 typeof(UIEditableSettings));
    }
}
