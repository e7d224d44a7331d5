/*
 * Gathers an encoder, its core interface and its full parameter set, and wraps each parameter
 * group in a UI object built from that working set. Apply sends the working set to the core
 * encoder. Only when that succeeds does it replace the working set with a clone of the device's
 * parameters and hand each group to the base class and the four wrappers.
 */
using ValtaNix.Core;
using System.Collections.Generic;
namespace ValtaNix.UI
{
    class UIEncoderDetails : UIDeviceDetails
    {
        #region Private Members

        /// <summary>
        /// Port choices offered for every encoder, shared by all instances and passed to the base
        /// class.
        /// </summary>
        static private readonly List<DisplayOutputPort> EncoderOutputPorts = new List<DisplayOutputPort>{DisplayOutputPort.None, DisplayOutputPort.Vga, DisplayOutputPort.Hdmi, DisplayOutputPort.Both};

        private UIEncoder encoder;
        private IGarvevikEncoder coreEncoder;
        private AllEncoderParameters coreEncoderParams;

        private UIAudioCaptureParameters uiAudioCaptureParams;
        private UIEncodingParameters uiEncodingParams;
        private UIVideoCaptureParameters uiVideoCaptureParams;
        private UIPassThroughModeParameter uiPassThroughModeParams;

        #endregion

        #region Constructors

        /// <summary>
        /// The wrappers are built around the groups inside coreEncoderParams, so Apply sends the
        /// same set they were given.
        /// </summary>
        public UIEncoderDetails(UIEncoder encoder, IGarvevikEncoder coreEncoder, AllEncoderParameters coreEncoderParams)
            : base(encoder, coreEncoder, coreEncoderParams, EncoderOutputPorts)
        {
            this.encoder = encoder;
            this.coreEncoder = coreEncoder;
            this.coreEncoderParams = coreEncoderParams;

            uiAudioCaptureParams = new UIAudioCaptureParameters(this.coreEncoderParams.AudioCaptureParameters);
            uiEncodingParams = new UIEncodingParameters(this.coreEncoderParams.EncodingParameters);
            uiVideoCaptureParams = new UIVideoCaptureParameters(this.coreEncoderParams.VideoCaptureParameters);
            uiPassThroughModeParams = new UIPassThroughModeParameter(this.coreEncoderParams.PassThroughModeParameter);
        }

        #endregion

        #region Public Properties
        
        #region Devices

        public UIEncoder Encoder
        {
            get { return encoder; }
        }

        #endregion
        
        public UIAudioCaptureParameters UIAudioCaptureParameters
        {
            get { return uiAudioCaptureParams; }
        }

        public UIEncodingParameters UIEncodingParameters
        {
            get { return uiEncodingParams; }
        }

        public UIVideoCaptureParameters UIVideoCaptureParameters
        {
            get { return uiVideoCaptureParams; }
        }

        public UIPassThroughModeParameter UIPassThroughModeParameter
        {
            get { return uiPassThroughModeParams; }
        }

        #endregion

        #region Public Methods

        public Garvevik.Common.Result Apply()
        {
            // On failure nothing is resynced, so the working set and the UI keep the unapplied
            // edits.
            Garvevik.Common.Result result = coreEncoder.Apply(coreEncoderParams);
            if (result.IsSuccess)
            {
                SyncParametersWithDevice();
            }
            return result;
        }

        #endregion

        #region Private Methods

        private void SyncParametersWithDevice()
        {
            // The wrappers still hold the groups of the old set, so each must be handed its group
            // from the new clone; the base-class overload receives the whole set first.
            coreEncoderParams = coreEncoder.AllEncoderParameters.Clone();

            SyncParametersWithDevice(coreEncoderParams);
            UIAudioCaptureParameters.SyncParameters(coreEncoderParams.AudioCaptureParameters);
            UIEncodingParameters.SyncParameters(coreEncoderParams.EncodingParameters);
            UIVideoCaptureParameters.SyncParameters(coreEncoderParams.VideoCaptureParameters);
            UIPassThroughModeParameter.SyncParameters(coreEncoderParams.PassThroughModeParameter);
        }

        #endregion

    }

    enum EncodingPresetStrategy
    {
        BetterSpeed
       ,BetterQuality
    }
}
