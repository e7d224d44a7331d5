/*
 * Aggregates fail-safe state across a set of decoder devices and applies one enable or disable
 * change to all of them at once. The constructor builds one UIFailsafeUpdateItem per decoder,
 * seeds the shared Operation, Delay and file-presence properties from the current decoder
 * settings, and subscribes to change notifications on both decoders and items. Property callbacks
 * and those notifications funnel into UpdateCanApply, which gates Apply. Apply starts one
 * background task per item, and the workers report back by setting item properties through a
 * dispatcher; those changes drive the aggregate progress, in-progress and result properties.
 * Dispose detaches the handlers attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using ValtaNix.Core;

namespace ValtaNix.UI
{
	/// <summary>
	/// Class representing a multi-Fail Safe (may be 1) update operation. Holds results of the operation on various devices.
	/// </summary>
	internal class UIMultiFailsafe : DependencyObject, IDisposable
	{
		/// <summary>
		/// Operation defaults to KeepCurrent, and every change to it re-evaluates CanApply.
		/// </summary>
		public static readonly DependencyProperty OperationProperty = DependencyProperty.Register("Operation", typeof(FailSafeUpdateOperation), typeof(UIMultiFailsafe), new PropertyMetadata(FailSafeUpdateOperation.KeepCurrent, OnOperationChanged));
		public static readonly DependencyProperty DelayProperty = DependencyProperty.Register("Delay", typeof(int), typeof(UIMultiFailsafe), new PropertyMetadata(10, OnDelayChanged));
		public static readonly DependencyProperty CanApplyProperty = DependencyProperty.Register("CanApply", typeof(bool), typeof(UIMultiFailsafe));
		public static readonly DependencyProperty FilePresentOnAllDevicesProperty = DependencyProperty.Register("FilePresentOnAllDevices", typeof(bool), typeof(UIMultiFailsafe));
		public static readonly DependencyProperty FilePresentOnSomeDevicesProperty = DependencyProperty.Register("FilePresentOnSomeDevices", typeof(bool), typeof(UIMultiFailsafe));
		/// <summary>
		/// A path change first revalidates the file and then recomputes CanApply; the order matters
		/// because UpdateCanApply reads FileToUploadIsValid.
		/// </summary>
		public static readonly DependencyProperty PathOfFileToUploadProperty = DependencyProperty.Register("PathOfFileToUpload", typeof(string), typeof(UIMultiFailsafe), new PropertyMetadata(null, OnPathOfFileToUploadChanged));
		public static readonly DependencyProperty FileToUploadIsValidProperty = DependencyProperty.Register("FileToUploadIsValid", typeof(bool), typeof(UIMultiFailsafe));
		public static readonly DependencyProperty RemoveFileFromDevicesProperty = DependencyProperty.Register("RemoveFileFromDevices", typeof(bool), typeof(UIMultiFailsafe), new PropertyMetadata(false, OnRemoveFileFromDeviceChanged));
		/// <summary>
		/// Holds the mean of all item progress values, recomputed whenever any item's progress
		/// changes.
		/// </summary>
		public static readonly DependencyProperty AllDecodersProgressProperty = DependencyProperty.Register("AllDecodersProgress", typeof(double), typeof(UIMultiFailsafe));
		public static readonly DependencyProperty OperationInProgressProperty = DependencyProperty.Register("OperationInProgress", typeof(bool), typeof(UIMultiFailsafe));
		public static readonly DependencyProperty OperationGlobalResultProperty = DependencyProperty.Register("OperationGlobalResult", typeof(OperationResult), typeof(UIMultiFailsafe));
		public static readonly DependencyProperty EditableDevicesCountProperty = DependencyProperty.Register("EditableDevicesCount", typeof(int), typeof(UIMultiFailsafe));

		/// <summary>
		/// Holds one item per decoder passed to the constructor; it is filled only in the
		/// constructor, and every handler and loop walks this same list.
		/// </summary>
		private List<UIFailsafeUpdateItem> failsafeUpdateItems = new List<UIFailsafeUpdateItem>();
		private bool alreadyDisposed = false;

		public UIMultiFailsafe(IEnumerable<UIDevice> devices)
		{
			// Starts at MaxDelay so that Math.Min finds the smallest decoder delay; with no
			// decoders it stays at 300.
			int overallMinimumDelay = MaxDelay;
			// The "all" flags start true and the "some" flag starts false so each can be folded
			// over the decoders; with no decoders both "all" flags stay true and Operation becomes
			// Enable.
			bool allDecodersHaveFailsafeEnabled = true;
			bool allDecodersHaveFailsafeDisabled = true;
			bool allDecodersHaveFileInFailsafeFileName = true;
			bool someDecodersHaveFileInFailsafeFileName = false;

			foreach (UIDevice device in devices)
			{
				// Devices that are not a UIDecoder get no item and no subscriptions.
				UIDecoder d = device as UIDecoder;

				if (d != null)
				{
					UIFailsafeUpdateItem updateItem = new UIFailsafeUpdateItem(d);
					failsafeUpdateItems.Add(updateItem);

					// keep track of changes being made on the decoder side
					DependencyPropertyDescriptor.FromProperty(UIDecoderInfo.FailsafeFileNameProperty, typeof(UIDecoderInfo)).AddValueChanged(d.UiDecoderInfo, DecoderFailsafeFileNameChangedHandler);
					DependencyPropertyDescriptor.FromProperty(UIDecoderSettings.EnableFailsafeProperty, typeof(UIDecoderSettings)).AddValueChanged(d.UiDecoderSettings, DecoderFailsafeEnableChangedHandler);
					DependencyPropertyDescriptor.FromProperty(UIDecoderSettings.FailsafeDelayProperty, typeof(UIDecoderSettings)).AddValueChanged(d.UiDecoderSettings, DecoderFailsafeDelayChangedHandler);

					// keep track of changes made on the item side
					DependencyPropertyDescriptor.FromProperty(UIFailsafeUpdateItem.OperationProgressProperty, typeof(UIFailsafeUpdateItem)).AddValueChanged(updateItem, ItemOperationProgressHandler);
					DependencyPropertyDescriptor.FromProperty(UIFailsafeUpdateItem.OperationInProgressProperty, typeof(UIFailsafeUpdateItem)).AddValueChanged(updateItem, ItemOperationInProgressChangedHandler);
					DependencyPropertyDescriptor.FromProperty(UIFailsafeUpdateItem.OperationResultProperty, typeof(UIFailsafeUpdateItem)).AddValueChanged(updateItem, ItemOperationResultChangedHandler);

					// get notified when user role of individual devices changes
					DependencyPropertyDescriptor.FromProperty(UIDevice.UserRoleProperty, typeof(UIDecoder)).AddValueChanged(d, DecoderRoleChangedHandler);

					// Example: decoder delays of 30, 5 and 60 give 5; Delay is then clamped to at
					// least MinDelay, so a decoder delay of 0 gives Delay 1.
					overallMinimumDelay = Math.Min(overallMinimumDelay, d.UiDecoderSettings.FailsafeDelay);
					allDecodersHaveFailsafeEnabled = allDecodersHaveFailsafeEnabled && d.UiDecoderSettings.EnableFailsafe;
					allDecodersHaveFailsafeDisabled = allDecodersHaveFailsafeDisabled && !d.UiDecoderSettings.EnableFailsafe;

					bool thisDecoderHasFileInFailsafeFileName = !String.IsNullOrEmpty(d.UiDecoderInfo.FailsafeFileName);
					someDecodersHaveFileInFailsafeFileName = someDecodersHaveFileInFailsafeFileName || thisDecoderHasFileInFailsafeFileName;
					allDecodersHaveFileInFailsafeFileName = allDecodersHaveFileInFailsafeFileName && thisDecoderHasFileInFailsafeFileName;
				}
			}
			
			// Each setter can fire a change callback: setting Operation calls UpdateCanApply, so
			// CanApply is forced to false afterwards and Apply starts disabled until something is
			// edited.
			AllDecodersProgress = 0;
			OperationInProgress = false;
			OperationGlobalResult = OperationResult.None;
			Delay = System.Math.Max(MinDelay, overallMinimumDelay);
			FilePresentOnAllDevices = allDecodersHaveFileInFailsafeFileName;
			FilePresentOnSomeDevices = someDecodersHaveFileInFailsafeFileName;
			// A mix of enabled and disabled decoders selects KeepCurrent, which never allows
			// Apply.
			if (allDecodersHaveFailsafeEnabled)
			{
				Operation = FailSafeUpdateOperation.Enable;
			}
			else if (allDecodersHaveFailsafeDisabled)
			{
				Operation = FailSafeUpdateOperation.Disable;
			}
			else
			{
				Operation = FailSafeUpdateOperation.KeepCurrent;
			}
			CanApply = false;
			RemoveFileFromDevices = false;

			UpdateEditableDevicesCount();
			// A static event keeps a reference to this instance until Dispose unsubscribes it.
			UIModel.DecoderFileUploadUpdated += DecoderFileUploadUpdatedHandler;
		}

		/// <summary>
		/// Returns the live list held by this instance, not a separate copy.
		/// </summary>
		public List<UIFailsafeUpdateItem> UpdateItems
		{
			get
			{
				return failsafeUpdateItems;
			}
		}

		/// <summary>
		/// Minimum fail-safe delay in seconds
		/// </summary>
		public int MinDelay
		{
			get
			{
				return 1;	//must be 1 for quick fail-safe testing
			}
		}

		/// <summary>
		/// Maximum fail-safe delay in seconds
		/// </summary>
		public int MaxDelay
		{
			get
			{
				return 300;
			}
		}

		public FailSafeUpdateOperation Operation
		{
			get { return (FailSafeUpdateOperation)GetValue(OperationProperty); }
			set { SetValue(OperationProperty, value); }
		}

		public int Delay
		{
			get { return (int)GetValue(DelayProperty); }
			set { SetValue(DelayProperty, value); }
		}

		public bool CanApply
		{
			get { return (bool)GetValue(CanApplyProperty); }
			set { SetValue(CanApplyProperty, value); }
		}

		public bool FilePresentOnAllDevices
		{
			get { return (bool)GetValue(FilePresentOnAllDevicesProperty); }
			set { SetValue(FilePresentOnAllDevicesProperty, value); }
		}

		public bool FilePresentOnSomeDevices
		{
			get { return (bool)GetValue(FilePresentOnSomeDevicesProperty); }
			set { SetValue(FilePresentOnSomeDevicesProperty, value); }
		}

		public string PathOfFileToUpload
		{
			get { return (string)GetValue(PathOfFileToUploadProperty); }
			set { SetValue(PathOfFileToUploadProperty, value); }
		}

		public bool FileToUploadIsValid
		{
			get { return (bool)GetValue(FileToUploadIsValidProperty); }
			set { SetValue(FileToUploadIsValidProperty, value); }
		}

		public bool RemoveFileFromDevices
		{
			get { return (bool)GetValue(RemoveFileFromDevicesProperty); }
			set { SetValue(RemoveFileFromDevicesProperty, value); }
		}

		public double AllDecodersProgress
		{
			get { return (double)GetValue(AllDecodersProgressProperty); }
			set { SetValue(AllDecodersProgressProperty, value); }
		}

		public bool OperationInProgress
		{
			get { return (bool)GetValue(OperationInProgressProperty); }
			set { SetValue(OperationInProgressProperty, value); }
		}

		public OperationResult OperationGlobalResult
		{
			get { return (OperationResult)GetValue(OperationGlobalResultProperty); }
			set { SetValue(OperationGlobalResultProperty, value); }
		}

		public int EditableDevicesCount
		{
			get { return (int)GetValue(EditableDevicesCountProperty); }
			set { SetValue(EditableDevicesCountProperty, value); }
		}

		/// <summary>
		/// Removes each subscription the constructor made, using the same property descriptors,
		/// owners and handlers, so the decoders and the static event stop calling into this
		/// instance.
		/// </summary>
		public void Dispose()
		{
			if (alreadyDisposed == true)
			{
				// nothing to do
				return;
			}

			UIModel.DecoderFileUploadUpdated -= DecoderFileUploadUpdatedHandler;
			foreach (UIFailsafeUpdateItem item in failsafeUpdateItems)
			{
				DependencyPropertyDescriptor.FromProperty(UIDecoderInfo.FailsafeFileNameProperty, typeof(UIDecoderInfo)).RemoveValueChanged(item.Decoder.UiDecoderInfo, DecoderFailsafeFileNameChangedHandler);
				DependencyPropertyDescriptor.FromProperty(UIDecoderSettings.EnableFailsafeProperty, typeof(UIDecoderSettings)).RemoveValueChanged(item.Decoder.UiDecoderSettings, DecoderFailsafeEnableChangedHandler);
				DependencyPropertyDescriptor.FromProperty(UIDecoderSettings.FailsafeDelayProperty, typeof(UIDecoderSettings)).RemoveValueChanged(item.Decoder.UiDecoderSettings, DecoderFailsafeDelayChangedHandler);
				DependencyPropertyDescriptor.FromProperty(UIFailsafeUpdateItem.OperationProgressProperty, typeof(UIFailsafeUpdateItem)).RemoveValueChanged(item, ItemOperationProgressHandler);
				DependencyPropertyDescriptor.FromProperty(UIFailsafeUpdateItem.OperationInProgressProperty, typeof(UIFailsafeUpdateItem)).RemoveValueChanged(item, ItemOperationInProgressChangedHandler);
				DependencyPropertyDescriptor.FromProperty(UIFailsafeUpdateItem.OperationResultProperty, typeof(UIFailsafeUpdateItem)).RemoveValueChanged(item, ItemOperationResultChangedHandler);
				DependencyPropertyDescriptor.FromProperty(UIDevice.UserRoleProperty, typeof(UIDecoder)).RemoveValueChanged(item.Decoder, DecoderRoleChangedHandler);
			}
		}

		public ResultCollection Apply()
		{
			// Clears any earlier global result so that a Success from a previous run cannot clear
			// the upload path when the new run finishes.
			OperationGlobalResult = OperationResult.None;

			if (CanApply == false)
			{
				// When Apply is gated off, no device is touched and a single UnableToApply result
				// is returned.
				return new ResultCollection(new Result(ResultValue.UnableToApply, ResultSource.Resources));
			}

            ResultCollection results = null;
			// KeepCurrent matches no case and leaves results null, which is turned into a Success
			// below.
			switch (Operation)
			{
				case FailSafeUpdateOperation.Disable:
					results = ExecuteFailsafeDisable();
					break;
				case FailSafeUpdateOperation.Enable:
					results = ExecuteFailsafeEnable();
					break;
			}

			// If workers were started, OperationInProgress is now true, so CanApply drops to false
			// and a second Apply is refused until every item finishes.
			UpdateCanApply();

            if (results == null)
            {
                results = new ResultCollection();
            }

            // Per-device outcomes arrive later through the items; the returned collection holds
            // only synchronous errors such as a rejected image, so an empty collection is reported
            // as Success.
            if (results.Count() == 0)
            {
                results.Add(new Result(ResultValue.Success, ResultSource.Resources));
            }
            
            return results;
		}

		/// <summary>
		/// The callbacks cast d to this class because the properties are registered with
		/// UIMultiFailsafe as owner.
		/// </summary>
		private static void OnOperationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIMultiFailsafe uiMultiFS = d as UIMultiFailsafe;
			uiMultiFS.UpdateCanApply();
		}

		private static void OnDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIMultiFailsafe uiMultiFS = d as UIMultiFailsafe;
			uiMultiFS.UpdateCanApply();
		}

		private static void OnPathOfFileToUploadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIMultiFailsafe uiMultiFS = d as UIMultiFailsafe;
			uiMultiFS.ValidateFileToUpload();
			uiMultiFS.UpdateCanApply();
		}

		private static void OnRemoveFileFromDeviceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIMultiFailsafe uiMultiFS = d as UIMultiFailsafe;
			uiMultiFS.UpdateCanApply();
		}

		/// <summary>
		/// Only checks that a path is set and that the file exists at this moment; image dimensions
		/// are checked later in ExecuteFailsafeEnable.
		/// </summary>
		private void ValidateFileToUpload()
		{
			string filePath = PathOfFileToUpload;
		
			if (String.IsNullOrEmpty(filePath))
			{
				FileToUploadIsValid = false;
				return;
			}

			if (File.Exists(filePath) == false)
			{
				FileToUploadIsValid = false;
				return;
			}

			FileToUploadIsValid = true;
		}

		/// <summary>
		/// Recomputes whether Apply may run: never while an operation is in progress, and otherwise
		/// by rules that depend on Operation.
		/// </summary>
		private void UpdateCanApply()
		{
			if (OperationInProgress)
			{
				CanApply = false;
				return;
			}

			switch (Operation)
			{
				case FailSafeUpdateOperation.KeepCurrent:
					CanApply = false;
					break;

				// Disable is allowed when at least one decoder still has fail-safe enabled, or
				// when removal is requested and at least one decoder reports a fail-safe file
				// name. Example: all disabled and one has a file gives false with
				// RemoveFileFromDevices off and true with it on.
				case FailSafeUpdateOperation.Disable:
					bool canApplyOperation = false;
					foreach (UIFailsafeUpdateItem updateItem in failsafeUpdateItems)
					{
						if (updateItem.Decoder.UiDecoderSettings.EnableFailsafe || (RemoveFileFromDevices && String.IsNullOrEmpty(updateItem.Decoder.UiDecoderInfo.FailsafeFileName) == false))
						{
							canApplyOperation = true;
							break;
						}
					}

					CanApply = canApplyOperation;
					break;

				case FailSafeUpdateOperation.Enable:
					// A chosen path overrides the delay rules below: Apply then depends only on
					// the file's validity.
					if (String.IsNullOrEmpty(PathOfFileToUpload) == false)
					{
						// if user specified a file to upload, only enable the Apply button when the file is valid
						CanApply = FileToUploadIsValid;
						break;
					}

					canApplyOperation = false;

					// Without a file, Delay must lie in 1..300 and every decoder must already
					// report a file; Apply is then allowed if any decoder differs in delay or has
					// fail-safe disabled. Example: Delay 20 with decoders at 20 enabled and 20
					// disabled gives true.
					if ((Delay >= MinDelay) && (Delay <= MaxDelay))
					{
						int validDelay = Delay;

						if (FilePresentOnAllDevices == true)
						{
							// only look for delay changes if all units already have a fail-safe file, in which case the fail-safe delay itself is also relevant
							foreach (UIFailsafeUpdateItem updateItem in failsafeUpdateItems)
							{
								if (updateItem.Decoder.UiDecoderSettings.FailsafeDelay != validDelay)
								{
									canApplyOperation = true;
									break;
								}

								if (updateItem.Decoder.UiDecoderSettings.EnableFailsafe == false)
								{
									canApplyOperation = true;
									break;
								}
							}
						}					
					}

					CanApply = canApplyOperation;
					break;

				// Any other operation value leaves CanApply unchanged.
				default:
					break;
			}
		}

		private ResultCollection ExecuteFailsafeDisable()
		{
			OperationInProgress = true;
			foreach (UIFailsafeUpdateItem item in failsafeUpdateItems)
			{
				// Each item is reset and marked in progress on this thread before its task starts;
				// the in-progress change fires ItemOperationInProgressChangedHandler, which keeps
				// the global flag true.
				item.OperationProgress = 0;
				item.OperationInProgress = true;
				item.OperationResult = OperationResult.None;

				// The dependency property is read here into a local because the worker runs on
				// another thread and a DependencyObject's values must be read on the thread that
				// owns it.
				bool removeFromDevice = RemoveFileFromDevices;

				Task.Factory.StartNew(() =>
				{
					DisableFailsafeWorker(item, removeFromDevice);
				});
			}

			// Success here only means the tasks were started; each device's result is stored on
			// its item when its worker completes.
			return new ResultCollection(new Result(ResultValue.Success, ResultSource.Resources));
		}

		private ResultCollection ExecuteFailsafeEnable()
		{
			OperationInProgress = true;
			ResultCollection result = new ResultCollection();

			bool uploadFile = false;
			bool filePathIsValid = true;
			string filePath = PathOfFileToUpload;
			// Only a valid path is considered; JPEG and PNG files must pass the dimension check,
			// and any other extension is uploaded without checking.
			if (FileToUploadIsValid == true)
			{
				string extension = System.IO.Path.GetExtension(filePath).ToLowerInvariant();

				switch (extension)
				{
					case ".jpg":
					case ".jpeg":
					case ".png":
						if (IsCompatibleImageFile(PathOfFileToUpload) == true)
						{
							uploadFile = true;
						}
						else
						{
							result.Add(new Result(ResultValue.FileResolutionMustBeMultipleOf16, ResultSource.StagingFileSystem));
							filePathIsValid = false;
						}
						break;

					default:
						uploadFile = true;
						break;
				}
			}

			// A rejected image stops the whole operation before any task starts, clears the
			// in-progress flag and returns the dimension error.
			if (filePathIsValid)
			{
				// Delay is copied for the same threading reason, and each item stores it as
				// RequestedDelay so its worker can read it from the item.
				int delay = Delay;
				foreach (UIFailsafeUpdateItem item in failsafeUpdateItems)
				{
					item.OperationProgress = 0;
					item.OperationInProgress = true;
					item.OperationResult = OperationResult.None;
					item.RequestedDelay = delay;

					Task.Factory.StartNew(() =>
					{
						// A null path makes the worker skip the upload and only change the
						// settings.
						EnableFailsafeWorker(item, uploadFile ? filePath : null);
					});
				}
			}
			else
			{
				OperationInProgress = false;
			}
			
			return result;
		}

		/// <summary>
		/// Runs on a pool thread for one decoder: optionally uploads the file, then applies
		/// fail-safe enabled with the requested delay if the upload results count as a complete
		/// success.
		/// </summary>
		private void EnableFailsafeWorker(UIFailsafeUpdateItem item, string filePath)
		{
            ResultCollection allResults = new ResultCollection();

			if (String.IsNullOrEmpty(filePath) == false)
			{
                ResultCollection uploadResults = item.Decoder.UploadFile(filePath);
                allResults.AddRange(uploadResults);
				// Forces the bar to 100 once the upload returns, since the last
				// DecoderFileUploadUpdated report may stop short of the full size.
				this.Dispatcher.BeginInvoke(new Action(() => item.OperationProgress = 100)); // in case upload finished but progress indicator did not reach 100%
			}

            if (allResults.IsCompleteSuccess() == true)
            {
                // Starts from the decoder's current core settings through DeepClone and changes
                // only the fail-safe flag and delay, so every other setting is sent back as it
                // was.
                DecoderSettingsData settingsData = item.Decoder.UiDeviceSettings.CoreDeviceSettings.DeepClone() as DecoderSettingsData;
                settingsData.EnableFailsafe = true;
                settingsData.FailsafeDelay = item.RequestedDelay;

				UserCredentials userInfo = UserPersistedInfo.Load();

				ResultCollection updateResults;
                // The loaded credentials are disposed as soon as the apply call returns.
                using (userInfo)
                {
                    updateResults = item.Decoder.UiModel.DeviceController.Apply(item.Decoder.CoreDecoder, settingsData, userInfo.UserName, userInfo.Password);
                }

				// Only StagingFileSystem and HttpServer results from the settings apply are kept
				// alongside the upload results.
				allResults.AddRange(updateResults.Filter(new List<ResultSource>() { ResultSource.StagingFileSystem, ResultSource.HttpServer }));
            }

			// Results are stored before OperationInProgress is cleared, so handlers reacting to
			// the flag see this run's results.
			item.Decoder.Dispatcher.BeginInvoke(new Action(() =>
			{
				item.Results = allResults;
				item.OperationInProgress = false;
			}));
		}

		/// <summary>
		/// Runs on a pool thread for one decoder: applies settings with fail-safe disabled, then
		/// deletes the fail-safe files if requested and the disable succeeded.
		/// </summary>
		private void DisableFailsafeWorker(UIFailsafeUpdateItem item, bool removeFileFromDevice)
		{
            ResultCollection allResults = new ResultCollection();

            DecoderSettingsData settingsData = item.Decoder.UiDeviceSettings.CoreDeviceSettings.DeepClone() as DecoderSettingsData;
            settingsData.EnableFailsafe = false;

			UserCredentials userInfo = UserPersistedInfo.Load();
			ResultCollection updateFailsafeResults;
            using (userInfo)
            {
                updateFailsafeResults = item.Decoder.UiModel.DeviceController.Apply(item.Decoder.CoreDecoder, settingsData, userInfo.UserName, userInfo.Password);
            }

            allResults.AddRange(updateFailsafeResults.Filter(new List<ResultSource>() { ResultSource.StagingFileSystem, ResultSource.HttpServer }));
            
            // Deletion runs only after a fully successful disable, so a decoder is not left with
            // fail-safe enabled and no file; deletion results are appended unfiltered.
            if (removeFileFromDevice)
            {
                ResultCollection relevantResults = allResults.Filter(new List<ResultSource>() { ResultSource.StagingFileSystem, ResultSource.HttpServer });
                if (relevantResults.IsCompleteSuccess())
                {
					ResultCollection deleteResults = item.Decoder.DeleteFailSafeFiles();
                    allResults.AddRange(deleteResults);
                }
            }

			item.Decoder.Dispatcher.BeginInvoke(new Action(() =>
			{
				item.Results = allResults;
				item.OperationInProgress = false;
			}));
		}

		/// <summary>
		/// Accepts an image whose width is 128..1920 and a multiple of 16 and whose height is
		/// 96..1200 and even. Example: 1920x1080 passes, while 1000x600 fails because 1000 % 16 is
		/// 8. A file that cannot be opened or decoded raises one of the caught exceptions and
		/// counts as incompatible.
		/// </summary>
		private bool IsCompatibleImageFile(string path)
		{
			bool isCompatible = true;

			try
			{
				using (Image image = Image.FromFile(path))
				{
					if (image != null)
					{
						if ((image.Width < 128) || (image.Width > 1920) || ((image.Width%16) != 0))
						{
							isCompatible = false;
						}
						
						if ((image.Height < 96) || (image.Height > 1200) || ((image.Height%2) != 0))
						{
							isCompatible = false;
						}
					}
					else
					{
						isCompatible = false;
					}
				}
			}
			catch (OutOfMemoryException)
			{
				isCompatible = false;
			}
			catch (FileNotFoundException)
			{
				isCompatible = false;
			}
			catch (ArgumentException)
			{
				isCompatible = false;
			}

			return isCompatible;
		}

		/// <summary>
		/// Counts decoders that are Accessible and on which the current role is Administrator or
		/// Installator; it is rerun whenever any decoder's role changes.
		/// </summary>
		private void UpdateEditableDevicesCount()
		{
			int editableDevices = 0;
			foreach (UIFailsafeUpdateItem item in UpdateItems)
			{
				UIDecoder d = item.Decoder;
				// Counts only accessible units on which the current role is Administrator or Installator.
				if (d.Accessibility == DeviceAccessibility.Accessible)
				{
					if ((d.UserRole == UserRole.Administrator) || (d.UserRole == UserRole.Installator))
					{
						editableDevices += 1;
					}
				}
			}

			EditableDevicesCount = editableDevices;
		}

		/// <summary>
		/// Averages progress over all items. Example: two items at 100 and 50 give 75. Items that
		/// are idle at 0 pull the average down.
		/// </summary>
		private void ItemOperationProgressHandler(object sender, EventArgs e)
		{
			double cumulativeProgress = 0;
			foreach (UIFailsafeUpdateItem updateItem in failsafeUpdateItems)
			{
				cumulativeProgress += updateItem.OperationProgress;
			}

			AllDecodersProgress = cumulativeProgress / failsafeUpdateItems.Count;
		}

		/// <summary>
		/// The global flag stays true while any item is still running, so it turns false only when
		/// the last worker finishes.
		/// </summary>
		private void ItemOperationInProgressChangedHandler(object sender, EventArgs e)
		{
			bool opInProgress = false;
			foreach (UIFailsafeUpdateItem updateItem in failsafeUpdateItems)
			{
				if (updateItem.OperationInProgress == true)
				{
					opInProgress = true;
					break;
				}
			}

			OperationInProgress = opInProgress;

			// After an Enable run ends with global Success, the path is cleared; this fires
			// OnPathOfFileToUploadChanged, which marks the file invalid and returns gating to the
			// delay rules.
			if ((Operation == FailSafeUpdateOperation.Enable) && (OperationInProgress == false) && (OperationGlobalResult == OperationResult.Success))
			{
				PathOfFileToUpload = String.Empty;
			}

			UpdateCanApply();
		}

		/// <summary>
		/// Folds item results: the first non-None result is taken, a later Failure turns Success
		/// into Failure, and Failure sticks. Examples: None, Success, Failure gives Failure;
		/// Success, None gives Success.
		/// </summary>
		private void ItemOperationResultChangedHandler(object sender, EventArgs e)
		{
			OperationResult globalResult = OperationResult.None;
			foreach (UIFailsafeUpdateItem updateItem in failsafeUpdateItems)
			{	
				switch (globalResult)
				{
					case OperationResult.None:
						globalResult = updateItem.OperationResult;
						break;

					case OperationResult.Success:
						if (updateItem.OperationResult == OperationResult.Failure)
						{
							globalResult = OperationResult.Failure;
						}
						break;
					
					case OperationResult.Failure:
						break;
				}
			}

			OperationGlobalResult = globalResult;
			UpdateCanApply();
		}

		private void DecoderRoleChangedHandler(object sender, EventArgs e)
		{
			UpdateEditableDevicesCount();
		}

		/// <summary>
		/// Recomputes both file-presence flags from every decoder, because the Enable rule without
		/// a file depends on FilePresentOnAllDevices.
		/// </summary>
		private void DecoderFailsafeFileNameChangedHandler(object sender, EventArgs e)
		{
			bool allDevicesHaveFileInFailsafeFileName = true;
			bool someDevicesHaveFileInFailsafeFileName = false;

			foreach (UIFailsafeUpdateItem updateItem in UpdateItems)
			{
				bool thisDecoderHasFileInFailsafeFileName = !String.IsNullOrEmpty(updateItem.Decoder.UiDecoderInfo.FailsafeFileName);
				allDevicesHaveFileInFailsafeFileName = allDevicesHaveFileInFailsafeFileName && thisDecoderHasFileInFailsafeFileName;
				someDevicesHaveFileInFailsafeFileName = someDevicesHaveFileInFailsafeFileName || thisDecoderHasFileInFailsafeFileName;
			}

			FilePresentOnAllDevices = allDevicesHaveFileInFailsafeFileName;
			FilePresentOnSomeDevices = someDevicesHaveFileInFailsafeFileName;

			UpdateCanApply();
		}

		/// <summary>
		/// Any change to a decoder's enable flag or delay can change whether Apply would alter
		/// anything, so CanApply is recomputed.
		/// </summary>
		private void DecoderFailsafeEnableChangedHandler(object sender, EventArgs e)
		{
			UpdateCanApply();
		}

		private void DecoderFailsafeDelayChangedHandler(object sender, EventArgs e)
		{
			UpdateCanApply();
		}

		/// <summary>
		/// Finds the item by serial number and sets its progress as a percentage through the
		/// decoder's dispatcher, like the workers' updates. Example: 512 of 2048 bytes uploaded
		/// gives 25.
		/// </summary>
		private void DecoderFileUploadUpdatedHandler(object sender, DecoderFileUploadEventArgs e)
		{
			UIFailsafeUpdateItem item = UpdateItems.Find((UIFailsafeUpdateItem dev) => { return dev.Decoder.SerialNumber == e.Device.DeviceInfo.SerialNumber; });
			if ((item != null) && (e.FileUpload != null))
			{
                item.Decoder.Dispatcher.BeginInvoke(new Action(() => item.OperationProgress = ((double)e.FileUpload.UploadedSize / (double)e.FileUpload.Size) * 100));
            }
        }
	}
}
