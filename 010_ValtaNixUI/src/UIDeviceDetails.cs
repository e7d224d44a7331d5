using System.Collections.Generic;
using System.Linq;
using Garvevik.Common;
using ValtaNix.Core;
using Utilities;

namespace ValtaNix.UI {
    // This is the base class for decoder and encoder device details. It groups UI objects for display and audio settings.
    internal abstract class UIDeviceDetails {
        /// <summary>
        /// The device this object shows the details of.
        /// </summary>
        UIDevice                device;             // the UI device
        /// <summary>
        /// Core view of the same device, kept for the life of this object.
        /// </summary>
        IGarvevikDevice           coreDevice;         // the device as known in core
        /// <summary>
        /// Replaced on every sync, so the UI objects built from it are re-pointed through
        /// SyncParameters rather than rebuilt.
        /// </summary>
        AllDeviceParameters     coreDeviceParams;   // all device parameters from core

        UIDisplayParameters     uiDisplayParams;    // UI display parameters
        UIAudioPlaybackParameters uiHdmiAudioOutParams; // UI HDMI Audio output parameters

        /// <summary>
        /// Analog audio output, built and synced just like the HDMI output.
        /// </summary>
        UIAudioPlaybackParameters uiAnalogAudioOutParams;

        UINetworkParameters     uiNetworkParams;    // UI network parameters

        UIFriendlyNameParameter uiFriendlyNameParam;// UI friendly name parameter


        /// <summary>
        /// Builds one UI object per settings group from the core parameters. outputPorts lists the
        /// display outputs a subclass offers to the display UI.
        /// </summary>
        public UIDeviceDetails(
               UIDevice       device,
               IGarvevikDevice  coreDevice,
               AllDeviceParameters   coreDeviceParams,
               List<DisplayOutputPort> outputPorts) {

            this.device = device;
            this.coreDevice = coreDevice;
            this.coreDeviceParams = coreDeviceParams;

            // Settup up display UI objects
            uiDisplayParams = new UIDisplayParameters(this.coreDeviceParams.HdmiDisplayParameters,
                                this.coreDeviceParams.VgaDisplayParameters, coreDevice.VideoModes, outputPorts);

            // Audio output
            uiHdmiAudioOutParams = new UIAudioPlaybackParameters(this.coreDeviceParams.HdmiAudioPlaybackParameters);
            uiAnalogAudioOutParams = new UIAudioPlaybackParameters(this.coreDeviceParams.AnalogAudioPlaybackParameters);


            // Network
            foreach (NetworkInfoData nid in this.coreDeviceParams.NetworkInterfacesParameters.Values) {
                // If NetworkInterfacesParameters is empty, the loop never runs and uiNetworkParams
                // stays null.
                uiNetworkParams = new UINetworkParameters(nid);
                break;      // only the first network interface is used
            }

            // Friendly name
            uiFriendlyNameParam = new UIFriendlyNameParameter(this.coreDeviceParams.FriendlyNameParameter);
        }

        #region Properties
        public UIDevice Device {
            get {
                return device;
            }
        }

        #region --- UI Parameters ---
        public UIDisplayParameters UIDisplayParameters {
            get {
                return uiDisplayParams;
            }
        }

        public UIAudioPlaybackParameters HdmiAudioPlaybackParameters {
            get {
                return uiHdmiAudioOutParams;
            }
        }

        public UIAudioPlaybackParameters AnalogAudioPlaybackParameters {
            get {
                return uiAnalogAudioOutParams;
            }
        }

        public UINetworkParameters UINetworkParameters {
            get {
                return uiNetworkParams;
            }
        }

        public UIFriendlyNameParameter UIFriendlyNameParameter {
            get {
                return uiFriendlyNameParam;
            }
        }


        #endregion

        #endregion

        #region Protected Methods
        /// <summary>
        /// Sync the UI parameters with the device paramters
        /// </summary>
        protected void SyncParametersWithDevice(AllDeviceParameters coreDeviceParams) {
            // The UI objects keep their instances and take new backing data below, so existing
            // bindings to them stay valid.
            this.coreDeviceParams = coreDeviceParams;

            // Display Outputs
            uiDisplayParams.SyncParameters(this.coreDeviceParams.HdmiDisplayParameters,
                                this.coreDeviceParams.VgaDisplayParameters);

            // Audio Output
            uiHdmiAudioOutParams.SyncParameters(this.coreDeviceParams.HdmiAudioPlaybackParameters);
            uiAnalogAudioOutParams.SyncParameters(this.coreDeviceParams.AnalogAudioPlaybackParameters);

            // Network
            foreach (NetworkInfoData nid in this.coreDeviceParams.NetworkInterfacesParameters.Values) {
                // Must pick the same first interface as the constructor, or the network UI would
                // show another interface after a sync.
                if (uiNetworkParams == null) {
                    uiNetworkParams = new UINetworkParameters(nid);
                } else {
                    uiNetworkParams.SyncParameters(nid);
                }
                break;      // only the first network interface is used
            }

            // Friendly name
            uiFriendlyNameParam.SyncParameter(this.coreDeviceParams.FriendlyNameParameter);


            return;

        }
        #endregion
    }
}
