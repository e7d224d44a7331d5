/*
 * Builds the decoder view on top of the shared device details: it wraps the core decoder's
 * decoding parameters in a UIDecodingParameters object and lists the stream sources a user can
 * pick. Edits made through that object go into the parameter set that Apply later sends to the
 * core decoder. After a successful apply, the parameters are re-read from the device and every UI
 * parameter group is pointed at the fresh set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Garvevik.Common;
using ValtaNix.Core;

namespace ValtaNix.UI {
    internal class UIDecoderDetails : UIDeviceDetails {
        
        /// <summary>
        /// Passed to the base constructor as the display output choices for a decoder: no output,
        /// or HDMI.
        /// </summary>
        private static readonly List<DisplayOutputPort> DecoderOutputPorts =
                new List<DisplayOutputPort> { DisplayOutputPort.None, DisplayOutputPort.Hdmi };
        UIDecoder                   decoder;            // decoder
        IGarvevikDecoder              coreDecoder;        // decoder as known in core
        AllDecoderParameters        coreDecoderParams;  // decoder parameters from core

        UIDecodingParameters        uiDecodingParams;   // UI Decoding parameters


        public UIDecoderDetails(
               UIDecoder            decoder,
               IGarvevikDecoder       coreDecoder,
               AllDecoderParameters coreDecoderParams)
            : base(decoder, coreDecoder, coreDecoderParams, DecoderOutputPorts) {

            this.decoder = decoder;
            this.coreDecoder = coreDecoder;
            this.coreDecoderParams = coreDecoderParams;

            // Setup Decoding
            uiDecodingParams = new UIDecodingParameters(this.coreDecoderParams.DecodingParameters);
            // Must run after uiDecodingParams is assigned, because the manual source item takes
            // its starting address from it.
            FillDecoderSources();
        }


        #region Properties
        public UIDecoder Decoder {
            get {
                return this.decoder;
            }
        }

        ///
        /// Decoding parameters
        /// 

        public UIDecodingParameters UIDecodingParameters {
            get {
                return uiDecodingParams;
            }
        }

        /// <summary>
        /// Sources to be displayed on front end
        /// </summary>
        UIDecoderSourceCollection uiDecoderSources = new UIDecoderSourceCollection();
        public UIDecoderSourceCollection UIDecoderSources {
            get {
                return uiDecoderSources;
            }
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// Apply the current parameters to the decoder
        /// </summary>
        public Result Apply() {
            Result result = coreDecoder.Apply(coreDecoderParams);
            if (result.IsSuccess) {
                // Parameters are re-read only on success. On failure the UI keeps the user's edits
                // and IsDirty stays as it was.
                SyncParametersWithDevice();
            }

            return result;
        }

        /// <summary>
        /// Resets the stream address to the one in the underlying device
        /// </summary>
        public void ResetStreamAddress() {
            // Assigning through the dependency property runs OnStreamAddressChanged. The device's
            // address is written back into the working parameters and IsDirty turns true, unless
            // the address already matched, in which case no change callback runs.
            uiDecodingParams.StreamAddress = coreDecoder.AllDecoderParameters.DecodingParameters.StreamAddress;
        }

        #endregion
        #region Private Methods

        void SyncParametersWithDevice() {
            // Replaces the stored set with a clone of what the device now reports; the base sync
            // and the decoding sync below both point their UI objects at this clone, which the
            // next Apply sends.
            coreDecoderParams = coreDecoder.AllDecoderParameters.Clone();
            // Decoding
            SyncParametersWithDevice(coreDecoderParams);        // This syncs display and audio
            uiDecodingParams.SyncParameters(coreDecoderParams.DecodingParameters);

            return;
        }

        /// <summary>
        /// Populate the sources that can be played
        /// </summary>
        private void FillDecoderSources() {

            if (this.uiDecoderSources == null)
                return;

            // Created first but added last, so the list shows every active or pending encoder
            // before the manual entry.
            UIDecoderSourceItem userDefined = new UIDecoderSourceItem("Manual", this.uiDecodingParams.StreamAddress, UIDecoderSourceType.UserDefined, StreamAddressChangedCallback);
            IEnumerable<UIEncoder> encoders =
                from e in this.decoder.UIMonitor.Encoders
                where e.State == EncoderState.Active || e.State == EncoderState.Pending
                select e;

            foreach (UIEncoder uie in encoders) {
                this.uiDecoderSources.Add(new UIDecoderSourceItem(uie, StreamAddressChangedCallback));
            }

            this.uiDecoderSources.Add(userDefined);
        }

        /// <summary>
        /// Updates the current work parameters when stream address is changed
        /// </summary>
        private void StreamAddressChangedCallback(UIDecoderSourceItem uiDecoderSourceItem) {
            if (uiDecoderSourceItem == null)
                return;

            // Encoder items leave the address alone here. A manual item's address goes through the
            // dependency property, so the change is written to the working parameters and marked
            // dirty.
            if (uiDecoderSourceItem.SourceType == UIDecoderSourceType.UserDefined) {
                this.uiDecodingParams.StreamAddress = uiDecoderSourceItem.StreamAddress;
            }
        }
        #endregion

    }
}
