using System;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// A device's information shown on screen; the values come from the core device info and are
    /// updated by UIModel when the device reports new information.
    /// </summary>
    internal abstract class UIDeviceInfo : DependencyObject
    {
        public static readonly DependencyProperty FirmwareRevisionProperty = DependencyProperty.Register("FirmwareRevision", typeof(string), typeof(UIDeviceInfo));
        public static readonly DependencyProperty HdmiOutEdidProperty = DependencyProperty.Register("HdmiOutEdid", typeof(byte[]), typeof(UIDeviceInfo));

        protected UIDeviceInfo(Device device)
        {
            FirmwareRevision = device.DeviceInfo.FirmwareRevision;
            HdmiOutEdid = device.DeviceInfo.HdmiOutEdid;
        }

        public string FirmwareRevision
        {
            get { return (string)GetValue(FirmwareRevisionProperty); }
            set { SetValue(FirmwareRevisionProperty, value); }
        }

        public byte[] HdmiOutEdid
        {
            get { return (byte[])GetValue(HdmiOutEdidProperty); }
            set { SetValue(HdmiOutEdidProperty, value); }
        }

        /// <summary>
        /// Gets the notification a device result stands for: the notification of the same name as
        /// the result value, None for no result, a success or any other value.
        /// </summary>
        public static NotificationType NotificationFromResult(Result result)
        {
            NotificationType notification;
            if (result == null || result.IsSuccess || !Enum.TryParse(result.Value.ToString(), out notification))
            {
                return NotificationType.None;
            }

            return notification;
        }
    }
}
