/*
 * Wraps a core Encoder for the UI in the same way as the decoder wrapper. The constructor fills
 * the UIDevice base slots, typed properties cast them back, and settings are either synced from
 * the device or cloned into a separate editable set. Apply is the only device operation here. It
 * loads stored credentials and sends the settings plus extra data to the UI model's
 * DeviceController.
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
    internal class UIEncoder : UIDevice
    {
        public UIEncoder(Encoder coreEncoder, UIModel uiModel)
            : base(coreEncoder, uiModel)
        {
            UiDeviceInfo = new UIEncoderInfo(coreEncoder);
            // EncoderOutputPorts is a static initialiser, so it is populated before this
            // constructor runs.
            UiDeviceSettings = new UIEncoderSettings(this, coreEncoder.EncoderSettings, EncoderOutputPorts);
            // This is assigned through the property setter, which writes the base
            // UiDeviceStatistics slot.
            UiEncoderStatistics = new UIEncoderStatistics();
        }

        /// <summary>
        /// Each successful CreateEditableSettings call overwrites this.
        /// </summary>
        public UIEditableSettings EditableSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Device who's properties are shared with the UI via the standard ValtaNix core model
        /// </summary>
        public Encoder CoreEncoder
        {
            get
            {
                // The as-cast yields null if the base device is not an Encoder.
                return CoreDevice as Encoder;
            }
        }
        private UIEncoderStatistics uiEncoderStatistics = new UIEncoderStatistics();

        public UIEncoderInfo UiEncoderInfo
        {
            get
            {
                return UiDeviceInfo as UIEncoderInfo;
            }
        }

        // EncoderData settings configured on the device... These need to be treated differently so that they can be shown in a grid.
        public UIEncoderSettings UiEncoderSettings
        {
            get
            {
                return UiDeviceSettings as UIEncoderSettings;
            }

            set
            {
                UiDeviceSettings = value;
            }
        }

        public UIEncoderStatistics UiEncoderStatistics
        {
            get { return UiDeviceStatistics as UIEncoderStatistics; }
            set { UiDeviceStatistics = value; }
        }

        public static void SyncSettingsWithCore(EncoderSettingsData coreEncoderSettings, UIEncoderSettings uiEncoderSettings)
        {
            // The base sync runs first, then the data is replaced, then SyncControls runs, so the
            // controls read the new data.
            UIDevice.SyncSettingsWithCore(coreEncoderSettings, uiEncoderSettings);

            // Coming from the device not editting, so take another copy.
            EncoderSettingsData coreEncoderSettingsDataCopy = coreEncoderSettings.DeepClone() as EncoderSettingsData;

            // The DeepClone result is stored, and it is null if the clone is not
            // EncoderSettingsData.
            uiEncoderSettings.CoreEncoderSettings = coreEncoderSettingsDataCopy;
            uiEncoderSettings.SyncControls();
        }

        public UIEditableSettings CreateEditableSettings()
        {
            // Each call creates a fresh settings object and discards the previous
            // EditableSettings.
            UIEncoderSettings settingsCopy = GetUISettingsCopy();

            if (settingsCopy != null)
            {
                EditableSettings = new UIEditableSettings(settingsCopy);
                return EditableSettings;
            }

            return null;
        }

        public UIEncoderSettings GetUISettingsCopy()
        {
            // The clone starts from the current UiEncoderSettings data. It throws
            // NullReferenceException if that property or its CoreEncoderSettings is null.
            EncoderSettingsData coreEncoderSettings = UiEncoderSettings.CoreEncoderSettings.DeepClone() as EncoderSettingsData;
            UIEncoderSettings editableUISettings = new UIEncoderSettings(this, coreEncoderSettings, EncoderOutputPorts);
            return editableUISettings;
        }

        public ResultCollection Apply(EncoderSettingsData coreSettings, DeviceSettingsExtraData extraData)
        {
            using (UserCredentials userCredentials = UserPersistedInfo.Load())
            {
                // Unlike the decoder's Apply, this also passes DeviceSettingsExtraData.
                // Credentials are disposed when the using block exits, after the result is
                // captured.
                ResultCollection applyResults = UiModel.DeviceController.Apply(
                    CoreEncoder,
                    coreSettings,
                    extraData,
                    userCredentials.UserName,
                    userCredentials.Password);

                return applyResults;
            }
        }

        public override string ToString()
        {
            // For example, SerialNumber "5678" gives "Encoder 5678".
            return "Encoder " + SerialNumber;
        }

        /// <summary>
        /// This list is private, unlike the decoder's, and adds Vga and Both, so encoder settings
        /// get four port choices against the decoder's two.
        /// </summary>
        private static readonly List<DisplayOutputPort> EncoderOutputPorts = new List<DisplayOutputPort>()
        {
            DisplayOutputPort.None,
            DisplayOutputPort.Hdmi,
            DisplayOutputPort.Vga,
            DisplayOutputPort.Both,
        };
    }
}
