/*
 * Wraps a core Decoder for the UI. The constructor puts info, settings and statistics objects into
 * the UIDevice base slots, and the typed properties read them back with as-casts. Settings move
 * two ways: SyncSettingsWithCore pushes device data into an existing UI settings object, while
 * GetUISettingsCopy and CreateEditableSettings build a separate settings object from a DeepClone
 * for editing. Apply, UploadFile and the two delete methods each load stored credentials, pass one
 * request to the UI model's DeviceController and return its ResultCollection.
 */
using ValtaNix.Core;
using System.Collections.Generic;
using System.Linq;

namespace ValtaNix.UI
{
    /// <summary>
    /// Communicates with backend.
    /// Only this class can talk to the core. No one else can.
    /// </summary>
    internal class UIDecoder : UIDevice
    {
        public UIDecoder(Decoder coreDecoder, UIModel uiModel)
            : base(coreDecoder, uiModel)
        {
            UiDeviceInfo = new UIDecoderInfo(coreDecoder);
            // The settings object gets this wrapper, the core decoder's settings and the shared
            // port list. DecoderOutputPorts is a static initialiser that runs before any instance
            // is built, so it is populated here.
            UiDeviceSettings = new UIDecoderSettings(this, coreDecoder.DecoderSettings, DecoderOutputPorts);
            UiDeviceStatistics = new UIDecoderStatistics();
        }

        /// <summary>
        /// Each successful CreateEditableSettings call overwrites this, replacing any earlier
        /// editable set.
        /// </summary>
        public UIEditableSettings EditableSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Device who's properties are shared with the UI via the standard ValtaNix core model
        /// </summary>
        public Decoder CoreDecoder
        {
            get
            {
                // The as-cast gives null instead of throwing if the base holds a device that is
                // not a Decoder.
                return CoreDevice as Decoder;
            }
        }

        public UIDecoderInfo UiDecoderInfo
        {
            get
            {
                return UiDeviceInfo as UIDecoderInfo;
            }
        }

        // DecoderData settings configured on the device... These need to be treated differently so that they can be shown in a grid.
        public UIDecoderSettings UiDecoderSettings
        {
            get
            {
                return UiDeviceSettings as UIDecoderSettings;
            }

            set
            {
                // The value is stored in the base slot, so this property and the base
                // UiDeviceSettings refer to the same object.
                UiDeviceSettings = value;
            }
        }

        public UIDecoderStatistics UiDecoderStatistics
        {
            get
            {
                return UiDeviceStatistics as UIDecoderStatistics;
            }

            set
            {
                UiDeviceStatistics = value;
            }
        }

        public static void SyncSettingsWithCore(DecoderSettingsData coreDecoderSettings, UIDecoderSettings uiDecoderSettings)
        {
            // The base sync runs first. After it, the steps below swap in the settings data and
            // then refresh the controls, in that order so SyncControls reads the new data.
            UIDevice.SyncSettingsWithCore(coreDecoderSettings, uiDecoderSettings);

            // Coming from the device not editting, so take another copy.
            DecoderSettingsData coreDecoderSettingsDataCopy = coreDecoderSettings.DeepClone() as DecoderSettingsData;

            // The DeepClone result is stored, not coreDecoderSettings itself. The as-cast leaves
            // null if the clone is not DecoderSettingsData.
            uiDecoderSettings.CoreDecoderSettings = coreDecoderSettingsDataCopy;
            uiDecoderSettings.SyncControls();
        }

        public UIEditableSettings CreateEditableSettings()
        {
            // Each call builds a new settings object, so repeated calls discard the previous
            // EditableSettings instead of reusing it.
            UIDecoderSettings settingsCopy = GetUISettingsCopy();

            if (settingsCopy != null)
            {
                EditableSettings = new UIEditableSettings(settingsCopy);
                return EditableSettings;
            }

            return null;
        }

        public UIDecoderSettings GetUISettingsCopy()
        {
            // The clone starts from the data UiDecoderSettings holds now, so it reflects the
            // latest SyncSettingsWithCore. It throws NullReferenceException if UiDecoderSettings
            // or its CoreDecoderSettings is null.
            DecoderSettingsData coreDecoderSettings = UiDecoderSettings.CoreDecoderSettings.DeepClone() as DecoderSettingsData;
            UIDecoderSettings editableUISettings = new UIDecoderSettings(this, coreDecoderSettings, DecoderOutputPorts);
            return editableUISettings;
        }

        public ResultCollection Apply(DecoderSettingsData settings)
        {
            // Credentials are loaded on every call and disposed when the using block exits,
            // whether the controller returns or throws. The result is captured before disposal.
            using (UserCredentials userCredentials = UserPersistedInfo.Load())
            {
                ResultCollection applyResults = this.UiModel.DeviceController.Apply(
                    CoreDecoder,
                    settings,
                    userCredentials.UserName,
                    userCredentials.Password);

                return applyResults;
            }
        }

        public ResultCollection UploadFile(string filePath)
        {
            using (UserCredentials userCredentials = UserPersistedInfo.Load())
            {
                // This follows the same credential pattern as Apply, with filePath passed to
                // UploadFailsafeFile as given.
                ResultCollection uploadFileResults = this.UiModel.DeviceController.UploadFailsafeFile(
                    CoreDecoder,
                    filePath,
                    userCredentials.UserName,
                    userCredentials.Password);

                return uploadFileResults;
            }
        }

        public ResultCollection DeleteFailSafeFile(string fileName)
        {
            using (UserCredentials userCredentials = UserPersistedInfo.Load())
            {
                ResultCollection deleteFileResults =
                    this.UiModel.DeviceController.DeleteFailsafeFile(
                        CoreDecoder,
                        fileName,
                        userCredentials.UserName,
                        userCredentials.Password);

                return deleteFileResults;
            }
        }

        public ResultCollection DeleteFailSafeFiles()
        {
            using (UserCredentials userCredentials = UserPersistedInfo.Load())
            {
                // A single controller call removes all failsafe files on CoreDecoder, whereas
                // DeleteFailSafeFile names one file.
                ResultCollection deleteFileResults =
                    this.UiModel.DeviceController.DeleteAllFailsafeFiles(
                        CoreDecoder,
                        userCredentials.UserName,
                        userCredentials.Password);

                return deleteFileResults;
            }
        }

        public override string ToString()
        {
            // For example, SerialNumber "1234" gives "Decoder 1234". A null SerialNumber gives
            // "Decoder " because string concatenation treats null as empty.
            return "Decoder " + SerialNumber;
        }

        /// <summary>
        /// Being public and static, this one list is shared by every decoder settings object.
        /// readonly fixes the reference, not the contents.
        /// </summary>
        public static readonly List<DisplayOutputPort> DecoderOutputPorts = new List<DisplayOutputPort>()
        {
            DisplayOutputPort.None,
            DisplayOutputPort.Hdmi,
        };
    }
}
