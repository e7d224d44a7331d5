/*
 * Mirrors a core decoder's information as WPF dependency properties, so screen bindings update
 * whenever a value is set. The constructor copies only the state and the fail-safe file name from
 * the decoder's DecoderInfo, and it starts the decoded stream's video mode as an empty VideoMode.
 * The file sizes, the free and total space and both network port statuses keep their type defaults
 * until they are assigned.
 */
using System.Windows;
using ValtaNix.Core;

namespace ValtaNix.UI
{
    /// <summary>
    /// A decoder's information shown on screen: state, fail-safe file, network ports and the video
    /// mode of the decoded stream.
    /// </summary>
    internal class UIDecoderInfo : UIDeviceInfo
    {
        /// <summary>
        /// None of these registrations has metadata, so each default is its type's default (the
        /// enum's zero value, null or 0) and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(DecoderState), typeof(UIDecoderInfo));
        public static readonly DependencyProperty FailsafeFileNameProperty = DependencyProperty.Register("FailsafeFileName", typeof(string), typeof(UIDecoderInfo));
        public static readonly DependencyProperty FailsafeFileSizeProperty = DependencyProperty.Register("FailsafeFileSize", typeof(long), typeof(UIDecoderInfo));
        public static readonly DependencyProperty FailsafeFreeSpaceSizeProperty = DependencyProperty.Register("FailsafeFreeSpaceSize", typeof(long), typeof(UIDecoderInfo));
        public static readonly DependencyProperty FailsafeTotalSizeProperty = DependencyProperty.Register("FailsafeTotalSize", typeof(long), typeof(UIDecoderInfo));
        public static readonly DependencyProperty NetworkPort1StatusProperty = DependencyProperty.Register("NetworkPort1Status", typeof(NetworkStatus), typeof(UIDecoderInfo));
        public static readonly DependencyProperty NetworkPort2StatusProperty = DependencyProperty.Register("NetworkPort2Status", typeof(NetworkStatus), typeof(UIDecoderInfo));
        public static readonly DependencyProperty DecodingStreamVideoModeProperty = DependencyProperty.Register("DecodingStreamVideoMode", typeof(VideoMode), typeof(UIDecoderInfo));

        public UIDecoderInfo(Decoder coreDecoder)
            : base(coreDecoder)
        {
            // DecoderInfo is read once here, and the properties keep these values until they are
            // set again.
            DecoderInfoData info = coreDecoder.DecoderInfo;
            State = info.State;
            // Throws when the decoder's info or its FailsafeInfo is null.
            FailsafeFileName = info.FailsafeInfo.FileName;

            // An empty VideoMode rather than null.
            // UIDecoderSettings.UpdateViewportExceedsCurrentStream still checks for null and for a
            // zero frame width, and it treats an unknown size as not exceeded.
            DecodingStreamVideoMode = new VideoMode();
        }

        public DecoderState State
        {
            get { return (DecoderState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public string FailsafeFileName
        {
            get { return (string)GetValue(FailsafeFileNameProperty); }
            set { SetValue(FailsafeFileNameProperty, value); }
        }

        public long FailsafeFileSize
        {
            get { return (long)GetValue(FailsafeFileSizeProperty); }
            set { SetValue(FailsafeFileSizeProperty, value); }
        }

        public long FailsafeFreeSpaceSize
        {
            get { return (long)GetValue(FailsafeFreeSpaceSizeProperty); }
            set { SetValue(FailsafeFreeSpaceSizeProperty, value); }
        }

        public long FailsafeTotalSize
        {
            get { return (long)GetValue(FailsafeTotalSizeProperty); }
            set { SetValue(FailsafeTotalSizeProperty, value); }
        }

        public NetworkStatus NetworkPort1Status
        {
            get { return (NetworkStatus)GetValue(NetworkPort1StatusProperty); }
            set { SetValue(NetworkPort1StatusProperty, value); }
        }

        public NetworkStatus NetworkPort2Status
        {
            get { return (NetworkStatus)GetValue(NetworkPort2StatusProperty); }
            set { SetValue(NetworkPort2StatusProperty, value); }
        }

        public VideoMode DecodingStreamVideoMode
        {
            get { return (VideoMode)GetValue(DecodingStreamVideoModeProperty); }
            set { SetValue(DecodingStreamVideoModeProperty, value); }
        }
    }
}
