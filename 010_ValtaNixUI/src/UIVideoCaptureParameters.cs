/*
 * Exposes the capture frame-rate divisor of a VideoCaptureParameters object as a WPF dependency
 * property. SyncControls loads it with internalUpdate raised and clears IsDirty. A user change
 * writes the divisor back into the working object and sets IsDirty.
 */
using Garvevik.Common;
using Garvevik.Encoder.Common;
using System.Windows;
namespace ValtaNix.UI
{
    class UIVideoCaptureParameters : DependencyObject
    {
        static public readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register("IsDirty", typeof(bool), typeof(UIVideoCaptureParameters));
        /// <summary>
        /// Registered under the name FpsDiv but wrapped by the FrameRateDivisor property; Div1 is
        /// the default until a sync assigns the working value.
        /// </summary>
        static public readonly DependencyProperty FpsDivProperty = DependencyProperty.Register("FpsDiv", typeof(GarvevikTypes.CaptureFpsDiv), typeof(UIVideoCaptureParameters), new PropertyMetadata(GarvevikTypes.CaptureFpsDiv.Div1, OnFpsDivChanged));

        private VideoCaptureParameters workingParams;
        private bool internalUpdate = false;

        public UIVideoCaptureParameters(VideoCaptureParameters workingParams)
        {
            this.workingParams = workingParams;
            SyncControls();
        }

        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        public GarvevikTypes.CaptureFpsDiv FrameRateDivisor
        {
            get { return (GarvevikTypes.CaptureFpsDiv)GetValue(FpsDivProperty); }
            set { SetValue(FpsDivProperty, value); }
        }

        public void SyncParameters(VideoCaptureParameters workingParams)
        {
            this.workingParams = workingParams;
            SyncControls();
        }

        public void SyncControls()
        {
            internalUpdate = true;
            // With no working object the divisor keeps its current value, though IsDirty is still
            // cleared.
            if (workingParams != null)
            {
                FrameRateDivisor = workingParams.FpsDivisor;
            }
            IsDirty = false;
            internalUpdate = false;
        }

        /// FpsDiv dependency property change callbacks
        private static void OnFpsDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIVideoCaptureParameters thisObject = d as UIVideoCaptureParameters;
            // Skips the write during SyncControls and when no working object is set, so loading
            // values never marks the object dirty.
            if (thisObject.internalUpdate == false && thisObject.workingParams != null)
            {
                thisObject.workingParams.FpsDivisor = (GarvevikTypes.CaptureFpsDiv)e.NewValue;
                thisObject.IsDirty = true;
            }
        }
    }
}
