/*
 * Captures an encoder's EncoderInfoData once, at construction, into bindable dependency
 * properties; the base constructor has already filled in the firmware and EDID values. The
 * properties have no change callbacks, so setting them later only updates the bindings and writes
 * nothing back to the device. The notification is derived from the info's result through
 * NotificationFromResult. The network port status is filled in only when the encoder reports
 * exactly one port.
 */
using System.Linq;
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// An encoder's information shown on screen: state, stream address, input signal, recording
    /// and the network port.
    /// </summary>
    internal class UIEncoderInfo : UIDeviceInfo
    {
        /// <summary>
        /// These properties are registered without metadata. Each starts at its type's default (the
        /// zero enum member, false or null) until the constructor or a later update sets it.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(EncoderState), typeof(UIEncoderInfo));
        public static readonly DependencyProperty StreamAddressProperty = DependencyProperty.Register("StreamAddress", typeof(string), typeof(UIEncoderInfo));
        public static readonly DependencyProperty HdmiInVideoPresentProperty = DependencyProperty.Register("HdmiInVideoPresent", typeof(bool), typeof(UIEncoderInfo));
        public static readonly DependencyProperty HdmiInVideoModeProperty = DependencyProperty.Register("HdmiInVideoMode", typeof(VideoMode), typeof(UIEncoderInfo));
        public static readonly DependencyProperty AnalogInAudioPresentProperty = DependencyProperty.Register("AnalogInAudioPresent", typeof(bool), typeof(UIEncoderInfo));
        public static readonly DependencyProperty HdmiInAudioPresentProperty = DependencyProperty.Register("HdmiInAudioPresent", typeof(bool), typeof(UIEncoderInfo));
        public static readonly DependencyProperty DelayedRecordingInProgressProperty = DependencyProperty.Register("DelayedRecordingInProgress", typeof(bool), typeof(UIEncoderInfo));
        public static readonly DependencyProperty NotificationProperty = DependencyProperty.Register("Notification", typeof(NotificationType), typeof(UIEncoderInfo));
        public static readonly DependencyProperty NetworkPortStatusProperty = DependencyProperty.Register("NetworkPortStatus", typeof(NetworkStatus), typeof(UIEncoderInfo));

        /// <summary>
        /// The base constructor runs first and reads coreEncoder.DeviceInfo before the
        /// encoder-specific info below is copied.
        /// </summary>
        public UIEncoderInfo(Encoder coreEncoder)
            : base(coreEncoder)
        {
            // The info object is read once here; later changes to it are not reflected until
            // something sets these properties again.
            EncoderInfoData info = coreEncoder.EncoderInfo;
            State = info.State;
            StreamAddress = info.StreamAddress;
            HdmiInVideoPresent = info.HdmiInVideoPresent;
            HdmiInVideoMode = info.HdmiInVideoMode;
            AnalogInAudioPresent = info.AnalogInAudioPresent;
            HdmiInAudioPresent = info.HdmiInAudioPresent;
            DelayedRecordingInProgress = info.DelayedRecordingInProgress;
            // Example: a null or successful result gives None. A failure whose value has the same
            // name as a NotificationType member gives that member. Any other failure also gives
            // None.
            Notification = NotificationFromResult(info.Result);
            // With zero ports, or with two or more, NetworkPortStatus keeps its default. When
            // there is one port, ElementAt(0) takes that single entry's status regardless of its
            // key.
            if (info.NetworkStatusByPort.Count == 1)
            {
                NetworkPortStatus = info.NetworkStatusByPort.ElementAt(0).Value;
            }
        }

        public EncoderState State
        {
            get { return (EncoderState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public string StreamAddress
        {
            get { return (string)GetValue(StreamAddressProperty); }
            set { SetValue(StreamAddressProperty, value); }
        }

        public bool HdmiInVideoPresent
        {
            get { return (bool)GetValue(HdmiInVideoPresentProperty); }
            set { SetValue(HdmiInVideoPresentProperty, value); }
        }

        public VideoMode HdmiInVideoMode
        {
            get { return (VideoMode)GetValue(HdmiInVideoModeProperty); }
            set { SetValue(HdmiInVideoModeProperty, value); }
        }

        public bool AnalogInAudioPresent
        {
            get { return (bool)GetValue(AnalogInAudioPresentProperty); }
            set { SetValue(AnalogInAudioPresentProperty, value); }
        }

        public bool HdmiInAudioPresent
        {
            get { return (bool)GetValue(HdmiInAudioPresentProperty); }
            set { SetValue(HdmiInAudioPresentProperty, value); }
        }

        public bool DelayedRecordingInProgress
        {
            get { return (bool)GetValue(DelayedRecordingInProgressProperty); }
            set { SetValue(DelayedRecordingInProgressProperty, value); }
        }

        public NotificationType Notification
        {
            get { return (NotificationType)GetValue(NotificationProperty); }
            set { SetValue(NotificationProperty, value); }
        }

        /// <summary>
        /// This holds the default value unless the encoder reported exactly one network port when
        /// the object was built.
        /// </summary>
        public NetworkStatus NetworkPortStatus
        {
            get { return (NetworkStatus)GetValue(NetworkPortStatusProperty); }
            set { SetValue(NetworkPortStatusProperty, value); }
        }
    }
}
