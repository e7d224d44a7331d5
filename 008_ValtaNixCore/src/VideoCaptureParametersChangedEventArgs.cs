using System;
using DE = Garvevik.Encoder.Common;

namespace ValtaNix.Core
{
    /// <summary>
    /// The VideoCaptureParametersChangedEventArgs class describes
    /// the parameters of the event posted when video capture parameters are changed.
    /// </summary>
    public class VideoCaptureParametersChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the encoder and the capture parameters that were reported for it.
        /// </summary>
        public VideoCaptureParametersChangedEventArgs(
            IGarvevikEncoder encoder, DE.VideoCaptureParameters videoCaptureParameters)
        {
            Encoder = encoder;
            VideoCaptureParameters = videoCaptureParameters;
        }
        
        public IGarvevikEncoder Encoder { get; private set; }
        public DE.VideoCaptureParameters VideoCaptureParameters { get; private set; }
    }
}
