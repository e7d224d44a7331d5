/*
 * Presents one set of display settings to WPF bindings while keeping two DisplayParameters working
 * sets, one for HDMI and one for VGA, identical in everything but their Enable flags. SyncControls
 * reads the working sets into the dependency properties with internalUpdate raised. It picks the
 * source set from which outputs are enabled and copies that set's settings onto the other one.
 * Each property-changed callback ignores those internal writes. For a user edit, the callback
 * writes the new value into both working sets and raises IsDirty. SyncParameters swaps in new
 * working sets and calls SyncControls again, which clears IsDirty.
 */
using Garvevik.Common;
using ValtaNix.Core;
using System.Collections.Generic;
using System.Windows;
namespace ValtaNix.UI
{
    class UIDisplayParameters : DependencyObject
    {
        /// <summary>
        /// Working sets are edited in place by the callbacks, which write into both so HDMI and VGA
        /// get the same settings and differ only in Enable.
        /// </summary>
        private DisplayParameters hdmiWorkingParams;
        private DisplayParameters vgaWorkingParams;
        /// <summary>
        /// Raised while this class itself assigns dependency properties, so the change callbacks
        /// skip writing back to the working sets and leave IsDirty alone.
        /// </summary>
        private bool internalUpdate = false;
        /// <summary>
        /// Video modes supplied at construction; filled once here and handed out as this same list
        /// through SpecificModes.
        /// </summary>
        private List<VideoModeParameters> specificModes = new List<VideoModeParameters>();

        public UIDisplayParameters(DisplayParameters hdmiWorkingParams
                                  ,DisplayParameters vgaWorkingParams
                                  ,VideoModeParameters[] modes
                                  ,List<DisplayOutputPort> outputPorts)
        {
            this.hdmiWorkingParams = hdmiWorkingParams;
            this.vgaWorkingParams = vgaWorkingParams;
            // Runs before internalUpdate is raised below; SyncControls raises and clears the flag
            // itself, and changes nothing but IsDirty when either working set is null.
            SyncControls();

            internalUpdate = true;
            if (modes != null)
            {
                // A null modes array leaves the list empty.
                specificModes.AddRange(modes);
            }
            // The caller's list is kept as given; the setter is private, so only this constructor
            // assigns it.
            OutputPorts = outputPorts;
            internalUpdate = false;
        }

        /// <summary>
        /// IsDirty has no change callback; every user edit sets it true and SyncControls sets it
        /// false.
        /// </summary>
        static public readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register("IsDirty", typeof(bool), typeof(UIDisplayParameters));
        static public readonly DependencyProperty UseSpecificModeProperty = DependencyProperty.Register("UseSpecificMode", typeof(bool), typeof(UIDisplayParameters), new PropertyMetadata(false, OnUseSpecificModeChanged));
        static public readonly DependencyProperty ScalingProperty = DependencyProperty.Register("Scaling", typeof(Scaling), typeof(UIDisplayParameters), new PropertyMetadata(Scaling.None, OnScalingChanged));
        static public readonly DependencyProperty PivotProperty = DependencyProperty.Register("Pivot", typeof(GarvevikTypes.Pivot), typeof(UIDisplayParameters), new PropertyMetadata(GarvevikTypes.Pivot.DEGREES_0, OnPivotChanged));
        static public readonly DependencyProperty FlipProperty = DependencyProperty.Register("Flip", typeof(GarvevikTypes.Flip), typeof(UIDisplayParameters), new PropertyMetadata(GarvevikTypes.Flip.NO_FLIP, OnFlipChanged));
        static public readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(uint), typeof(UIDisplayParameters), new PropertyMetadata((uint)0, OnBrightnessChanged));
        static public readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(uint), typeof(UIDisplayParameters), new PropertyMetadata((uint)0, OnContrastChanged));
        static public readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation", typeof(uint), typeof(UIDisplayParameters), new PropertyMetadata((uint)0, OnSaturationChanged));
        static public readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(int), typeof(UIDisplayParameters), new PropertyMetadata(0, OnHueChanged));
        /// <summary>
        /// WPF shares a metadata default value across instances, so this one VideoModeParameters is
        /// what every instance reports until SyncControls assigns a fresh one.
        /// </summary>
        static public readonly DependencyProperty CurrentVideoModeProperty = DependencyProperty.Register("CurrentVideoMode", typeof(VideoModeParameters), typeof(UIDisplayParameters), new PropertyMetadata(new VideoModeParameters(), OnCurrentVideoModeChanged));
        static public readonly DependencyProperty DisplayOutputPortInUseProperty = DependencyProperty.Register("DisplayOutputPortInUse", typeof(DisplayOutputPort), typeof(UIDisplayParameters), new PropertyMetadata((DisplayOutputPort)DisplayOutputPort.None, OnDisplayOutputPortInUseChanged));

        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        public bool UseSpecificMode
        {
            get { return (bool)GetValue(UseSpecificModeProperty); }
            set { SetValue(UseSpecificModeProperty, value); }
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it affect this object.
        /// </summary>
        public List<VideoModeParameters> SpecificModes
        {
            get{ return specificModes; }
        }

        public Scaling Scaling
        {
            get { return (Scaling)GetValue(ScalingProperty); }
            set { SetValue(ScalingProperty, value); }
        }
        
        public GarvevikTypes.Pivot Pivot
        {
            get { return (GarvevikTypes.Pivot)GetValue(PivotProperty); }
            set { SetValue(PivotProperty, value); }
        }

        public GarvevikTypes.Flip Flip
        {
            get { return (GarvevikTypes.Flip)GetValue(FlipProperty); }
            set { SetValue(FlipProperty, value); }
        }

        public uint Brightness
        {
            get { return (uint)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        public uint Contrast
        {
            get { return (uint)GetValue(ContrastProperty); }
            set { SetValue(ContrastProperty, value); }
        }

        public uint Saturation
        {
            get { return (uint)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }

        public int Hue
        {
            get { return (int)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        public VideoModeParameters CurrentVideoMode
        {
            get { return (VideoModeParameters)GetValue(CurrentVideoModeProperty); }
            set { SetValue(CurrentVideoModeProperty, value); }
        }

        public DisplayOutputPort DisplayOutputPortInUse
        {
            get { return (DisplayOutputPort)GetValue(DisplayOutputPortInUseProperty); }
            set { SetValue(DisplayOutputPortInUseProperty, value); }
        }

        public List<DisplayOutputPort> OutputPorts
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaces both working-set references and reloads every property from them, ending with
        /// IsDirty false.
        /// </summary>
        public void SyncParameters(DisplayParameters hdmiWorkingParams, DisplayParameters vgaWorkingParams)
        {
            this.hdmiWorkingParams = hdmiWorkingParams;
            this.vgaWorkingParams = vgaWorkingParams;
            SyncControls();
        }

        public void SyncControls()
        {
            internalUpdate = true;

            // With either working set missing, no property changes, but IsDirty is still cleared
            // below.
            if ((hdmiWorkingParams != null) && (vgaWorkingParams != null))
            {
                // Maps the two Enable flags to one port value: HDMI only gives Hdmi, both give
                // Both, VGA only gives Vga, neither gives None. OnDisplayOutputPortInUseChanged
                // applies the reverse mapping.
                if (hdmiWorkingParams.Enable && !vgaWorkingParams.Enable)
                {
                    DisplayOutputPortInUse = DisplayOutputPort.Hdmi;
                }
                else if (hdmiWorkingParams.Enable && vgaWorkingParams.Enable)
                {
                    DisplayOutputPortInUse = DisplayOutputPort.Both;
                }
                else if (!hdmiWorkingParams.Enable && vgaWorkingParams.Enable)
                {
                    DisplayOutputPortInUse = DisplayOutputPort.Vga;
                }
                else
                {
                    DisplayOutputPortInUse = DisplayOutputPort.None;
                }

                // HDMI is the source for Hdmi, Both and None; only Vga takes its values from the
                // VGA set. For example, with HDMI disabled and VGA enabled, Brightness comes from
                // vgaWorkingParams and is then copied onto hdmiWorkingParams.
                if ((DisplayOutputPortInUse == DisplayOutputPort.Hdmi) || (DisplayOutputPortInUse == DisplayOutputPort.Both) || (DisplayOutputPortInUse == DisplayOutputPort.None))
                {
                    Brightness = hdmiWorkingParams.ProcAmp.Brightness;
                    Contrast = hdmiWorkingParams.ProcAmp.Contrast;
                    Hue = hdmiWorkingParams.ProcAmp.Hue;
                    Saturation = hdmiWorkingParams.ProcAmp.Saturation;

                    Flip = hdmiWorkingParams.Flip;
                    Pivot = hdmiWorkingParams.Pivot;
                    Scaling = hdmiWorkingParams.ScalingType;
                    // UseSpecificMode is the negation of UsePreferredMode;
                    // OnUseSpecificModeChanged negates it back.
                    UseSpecificMode = !hdmiWorkingParams.UsePreferredMode;
                    // A new VideoModeParameters is built around the source VideoParam on every
                    // sync.
                    CurrentVideoMode = new VideoModeParameters(hdmiWorkingParams.VideoParam);

                    // Copies every shared setting onto the VGA set so both sets match after a
                    // sync, then sets the VGA set's ParametersPresents to NONE; the HDMI set keeps
                    // its own ParametersPresents.
                    vgaWorkingParams.ProcAmp = hdmiWorkingParams.ProcAmp;
                    vgaWorkingParams.Flip = hdmiWorkingParams.Flip;
                    vgaWorkingParams.Pivot = hdmiWorkingParams.Pivot;
                    vgaWorkingParams.ScalingType = hdmiWorkingParams.ScalingType;
                    vgaWorkingParams.UsePreferredMode = hdmiWorkingParams.UsePreferredMode;
                    vgaWorkingParams.VideoParam = hdmiWorkingParams.VideoParam;
                    vgaWorkingParams.ParametersPresents = PresentDisplayParameters.NONE;
                }
                else
                {
                    Brightness = vgaWorkingParams.ProcAmp.Brightness;
                    Contrast = vgaWorkingParams.ProcAmp.Contrast;
                    Hue = vgaWorkingParams.ProcAmp.Hue;
                    Saturation = vgaWorkingParams.ProcAmp.Saturation;

                    Flip = vgaWorkingParams.Flip;
                    Pivot = vgaWorkingParams.Pivot;
                    Scaling = vgaWorkingParams.ScalingType;
                    UseSpecificMode = !vgaWorkingParams.UsePreferredMode;
                    CurrentVideoMode = new VideoModeParameters(vgaWorkingParams.VideoParam);

                    // Same alignment in the other direction: the HDMI set takes the VGA values and
                    // its ParametersPresents becomes NONE.
                    hdmiWorkingParams.ProcAmp = vgaWorkingParams.ProcAmp;
                    hdmiWorkingParams.Flip = vgaWorkingParams.Flip;
                    hdmiWorkingParams.Pivot = vgaWorkingParams.Pivot;
                    hdmiWorkingParams.ScalingType = vgaWorkingParams.ScalingType;
                    hdmiWorkingParams.UsePreferredMode = vgaWorkingParams.UsePreferredMode;
                    hdmiWorkingParams.VideoParam = vgaWorkingParams.VideoParam;
                    hdmiWorkingParams.ParametersPresents = PresentDisplayParameters.NONE;
                }
            }

            // Cleared after the copies; the alignment writes above go straight to the working
            // sets, so they never mark the object dirty.
            IsDirty = false;
            internalUpdate = false;
        }

        /// UseSpecificMode dependency property change callbacks
        private static void OnUseSpecificModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callbacks are registered only for this class, so the cast yields this instance;
            // both working sets must be set by the time a user edit arrives.
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                // Stores the negation into both sets so they keep the same UsePreferredMode.
                thisObject.hdmiWorkingParams.UsePreferredMode = !((bool)e.NewValue);
                thisObject.vgaWorkingParams.UsePreferredMode = !((bool)e.NewValue);
                thisObject.IsDirty = true;
            }
        }

        /// Scaling dependency property change callbacks
        private static void OnScalingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                // The same value goes into both sets, keeping HDMI and VGA identical whichever
                // port is active.
                thisObject.hdmiWorkingParams.ScalingType = (Scaling)e.NewValue;
                thisObject.vgaWorkingParams.ScalingType = (Scaling)e.NewValue;
                thisObject.IsDirty = true;
            }
        }

        /// Pivot dependency property change callbacks
        private static void OnPivotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                thisObject.hdmiWorkingParams.Pivot = (GarvevikTypes.Pivot)e.NewValue;
                thisObject.vgaWorkingParams.Pivot = (GarvevikTypes.Pivot)e.NewValue;
                thisObject.IsDirty = true;
            }
        }

        /// Flip dependency property change callbacks
        private static void OnFlipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                thisObject.hdmiWorkingParams.Flip = (GarvevikTypes.Flip)e.NewValue;
                thisObject.vgaWorkingParams.Flip = (GarvevikTypes.Flip)e.NewValue;
                thisObject.IsDirty = true;
            }
        }

        /// Brightness dependency property change callbacks
        private static void OnBrightnessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                // Starts from the HDMI ProcAmp because a sync leaves both sets with equal ProcAmp
                // values, and storing the result into both keeps them equal.
                GarvevikTypes.ProcAmp procAmp = thisObject.hdmiWorkingParams.ProcAmp;
                procAmp.Brightness = (uint)e.NewValue;
                // OR-ing keeps flags already present: if CONTRAST was set before, both BRIGHTNESS
                // and CONTRAST are set afterwards.
                procAmp.Presence |= GarvevikTypes.ProcAmpPresence.BRIGHTNESS;
                thisObject.hdmiWorkingParams.ProcAmp = procAmp;
                thisObject.vgaWorkingParams.ProcAmp = procAmp;
                thisObject.IsDirty = true;
            }
        }

        /// Contrast dependency property change callbacks
        private static void OnContrastChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                GarvevikTypes.ProcAmp procAmp = thisObject.hdmiWorkingParams.ProcAmp;
                procAmp.Contrast = (uint)e.NewValue;
                procAmp.Presence |= GarvevikTypes.ProcAmpPresence.CONTRAST;
                thisObject.hdmiWorkingParams.ProcAmp = procAmp;
                thisObject.vgaWorkingParams.ProcAmp = procAmp;
                thisObject.IsDirty = true;
            }
        }

        /// Saturation dependency property change callbacks
        private static void OnSaturationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                GarvevikTypes.ProcAmp procAmp = thisObject.hdmiWorkingParams.ProcAmp;
                procAmp.Saturation = (uint)e.NewValue;
                procAmp.Presence |= GarvevikTypes.ProcAmpPresence.SATURATION;
                thisObject.hdmiWorkingParams.ProcAmp = procAmp;
                thisObject.vgaWorkingParams.ProcAmp = procAmp;
                thisObject.IsDirty = true;
            }
        }

        /// Hue dependency property change callbacks
        private static void OnHueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                GarvevikTypes.ProcAmp procAmp = thisObject.hdmiWorkingParams.ProcAmp;
                // Hue is the one signed ProcAmp value here, taken as int rather than uint.
                procAmp.Hue = (int)e.NewValue;
                procAmp.Presence |= GarvevikTypes.ProcAmpPresence.HUE;
                thisObject.hdmiWorkingParams.ProcAmp = procAmp;
                thisObject.vgaWorkingParams.ProcAmp = procAmp;
                thisObject.IsDirty = true;
            }
        }

        /// CurrentVideoMode dependency property change callbacks
        private static void OnCurrentVideoModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                // Only ModeParameters is taken from the wrapper, and both sets receive the same
                // mode.
                thisObject.hdmiWorkingParams.VideoParam = ((VideoModeParameters)e.NewValue).ModeParameters;
                thisObject.vgaWorkingParams.VideoParam = ((VideoModeParameters)e.NewValue).ModeParameters;
                thisObject.IsDirty = true;
            }
        }

        /// DisplayOutputPortInUse dependency property change callbacks
        private static void OnDisplayOutputPortInUseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIDisplayParameters thisObject = d as UIDisplayParameters;
            if (thisObject.internalUpdate == false)
            {
                // Unlike the other callbacks, this one writes a different value into each set: the
                // port decides which Enable flags are true, and None or any other value disables
                // both.
                DisplayOutputPort displayPort = (DisplayOutputPort)e.NewValue;
                if (displayPort == DisplayOutputPort.Hdmi)
                {
                    thisObject.hdmiWorkingParams.Enable = true;
                    thisObject.vgaWorkingParams.Enable = false;
                }
                else if (displayPort == DisplayOutputPort.Both)
                {
                    thisObject.hdmiWorkingParams.Enable = true;
                    thisObject.vgaWorkingParams.Enable = true;
                }
                else if (displayPort == DisplayOutputPort.Vga)
                {
                    thisObject.hdmiWorkingParams.Enable = false;
                    thisObject.vgaWorkingParams.Enable = true;
                }
                else
                {
                    thisObject.hdmiWorkingParams.Enable = false;
                    thisObject.vgaWorkingParams.Enable = false;
                }
                // A port change counts as an edit even though no shared setting changed.
                thisObject.IsDirty = true;
            }
        }
    }
}
