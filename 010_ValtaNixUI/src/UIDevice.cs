/*
 * Wraps a core Device as a WPF dependency object so views can bind to its serial number,
 * accessibility, address, role, selection, dirty flag and device time. The constructor copies
 * those values from the core device once, so later changes on the core device do not appear here
 * unless something sets the properties again. Reboot and the two time-setting operations each load
 * the persisted user credential and pass its user name and password, with CoreDevice, to the
 * model's device controller. They dispose the credential before returning the controller's Result.
 */
using System.Net;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    abstract class UIDevice : DependencyObject
    {
        public UIDevice(Device device, UIModel uiModel)
        {
            CoreDevice = device;
            UiModel = uiModel;
            SerialNumber = device.DeviceInfo.SerialNumber;
            Accessibility = device.Accessibility;
            IPAddress = device.Address;
            // Starts as Undefined for every device, whatever the device reports. A derived
            // type or caller has to set the real role.
            UserRole = UserRole.Undefined;
        }


        /// <summary>
        /// None of these registrations gives metadata, so each property starts at its type's
        /// default (null for references, false for bools), and this class runs no callback when a
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty SerialNumberProperty = DependencyProperty.Register("SerialNumber", typeof(string), typeof(UIDevice));
        public string SerialNumber
        {
            get { return (string)GetValue(SerialNumberProperty); }
            set { SetValue(SerialNumberProperty, value); }
        }

        /// <summary>
        /// The registered name is Accessibility, matching the wrapper property rather than this
        /// field's name, and bindings refer to it by that name.
        /// </summary>
        public static readonly DependencyProperty DeviceAccessibilityProperty = DependencyProperty.Register("Accessibility", typeof(DeviceAccessibility), typeof(UIDevice));
        public DeviceAccessibility Accessibility
        {
            get { return (DeviceAccessibility)GetValue(DeviceAccessibilityProperty); }
            set { SetValue(DeviceAccessibilityProperty, value); }
        }

        public static readonly DependencyProperty IPAddressProperty = DependencyProperty.Register("IPAddress", typeof(IPAddress), typeof(UIDevice));
        public IPAddress IPAddress
        {
            get { return (IPAddress)GetValue(IPAddressProperty); }
            set { SetValue(IPAddressProperty, value); }
        }

        public static readonly DependencyProperty UserRoleProperty = DependencyProperty.Register("UserRole", typeof(UserRole), typeof(UIDevice));
        public UserRole UserRole
        {
            get { return (UserRole)GetValue(UserRoleProperty); }
            set { SetValue(UserRoleProperty, value); }
        }

        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(UIDevice));
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }


        /// <summary>
        /// Nothing in this class sets this flag, so it stays false until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty IsNetworkSettingsDirtyProperty = DependencyProperty.Register("IsNetworkSettingsDirty", typeof(bool), typeof(UIDevice));
        public bool IsNetworkSettingsDirty
        {
            get { return (bool)GetValue(IsNetworkSettingsDirtyProperty); }
            set { SetValue(IsNetworkSettingsDirtyProperty, value); }
        }

        public static readonly DependencyProperty DeviceTimeProperty = DependencyProperty.Register("DeviceTime", typeof(SystemTime), typeof(UIDevice));
        public SystemTime DeviceTime
        {
            get { return (SystemTime)GetValue(DeviceTimeProperty); }
            set { SetValue(DeviceTimeProperty, value); }
        }

        /// <summary>
        /// Set only in the constructor; all three device operations reach the device controller
        /// through it.
        /// </summary>
        public UIModel UiModel { get; private set; }

        public UIDeviceInfo UiDeviceInfo { get; set; }

        public UIDeviceSettings UiDeviceSettings { get; set; }

        public UIDeviceStatistics UiDeviceStatistics { get; set; }

        /// <summary>
        /// Every controller call targets this object, and the constructor copied its values into
        /// the bindable properties above.
        /// </summary>
        public Device CoreDevice { get; private set; }

        public Result Reboot()
        {
            // The using block disposes the loaded credential as soon as the controller call
            // returns or throws.
            using (var credential = UserPersistedInfo.Load())
            {
                return UiModel.DeviceController.Reboot(CoreDevice, credential.UserName, credential.Password);
            }
        }

        public Result SetCurrentDateTimeToDevice()
        {
            using (var credential = UserPersistedInfo.Load())
            {
                return UiModel.DeviceController.SetCurrentDateTimeToDevice(CoreDevice, credential.UserName, credential.Password);
            }
        }

        public Result SetUserDefinedDateTime(SystemTime time)
        {
            using (var credential = UserPersistedInfo.Load())
            {
                return UiModel.DeviceController.SetUserDefinedDateTime(CoreDevice, time, credential.UserName, credential.Password);
            }
        }

        public override string ToString()
        {
            // Returns the bound value, which can differ from the core device's serial number if
            // SerialNumber was set after construction.
            return SerialNumber;
        }

        protected static void SyncSettingsWithCore(DeviceSettingsData coreDeviceSettings, UIDeviceSettings uiDeviceSettings)
        {
            // The clone is stored instead of the core object, so the UI settings do not share that
            // instance. If the clone is not a DeviceSettingsData, the as cast leaves
            // CoreDeviceSettings null.
            var clonedSettings = coreDeviceSettings.DeepClone() as DeviceSettingsData;
            uiDeviceSettings.CoreDeviceSettings = clonedSettings;
        }
    }
}
